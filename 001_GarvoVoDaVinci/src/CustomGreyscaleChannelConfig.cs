using System;

namespace GarvoVo.DaVinci
{
	/// <summary>
	/// The configuration of one custom greyscale channel: either the bands of a category combined
	/// by one method, or custom script code.
	/// </summary>
	public class CustomGreyscaleChannelConfig
	{
		public string ChannelName = "";
		public CustomGreyscaleChannelType ChannelType = CustomGreyscaleChannelType.None;
		public BandCategory Category = BandCategory.None;
		public string CustomScriptCode = "";
		public BandCombineMethod BandCombineMode = BandCombineMethod.Average;
		public bool UseAsLuminanceChannel = false;
		public bool UseAsThreeChannelChannel = false;
		public TransformationProfileCollection InputTransformations = new TransformationProfileCollection();
		public TransformationProfileCollection OutputTransformations = new TransformationProfileCollection();

		/// <summary>
		/// A channel needs a name, and the category or the script code that its type uses.
		/// </summary>
		public bool IsValidConfiguration()
		{
			if (ChannelName.Trim() == "")
			{
				return false;
			}
			switch (ChannelType)
			{
				case CustomGreyscaleChannelType.BandCategory:
					return Category != BandCategory.None;
				case CustomGreyscaleChannelType.CustomScriptCode:
					return CustomScriptCode.Trim() != "";
			}
			return false;
		}

		public static CustomGreyscaleChannelType CustomGreyscaleChannelTypeFromString(string typeName)
		{
			switch (typeName.Trim().ToLower())
			{
				case "bandcategory": return CustomGreyscaleChannelType.BandCategory;
				case "customscriptcode": return CustomGreyscaleChannelType.CustomScriptCode;
			}
			throw new ArgumentException("The string '" + typeName + "' could not be converted to a recognized custom greyscale channel type.");
		}
	}
}
