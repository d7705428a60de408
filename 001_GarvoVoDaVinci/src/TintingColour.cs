using System;
using GarvoVo.Utility;

namespace GarvoVo.DaVinci
{
	/// <summary>
	/// A named colour that tints a greyscale image.
	/// </summary>
	public class TintingColour : Colour
	{
		protected string _TintingColourName = "";

		public string TintingColourName
		{
			get { return _TintingColourName; }
			set { _TintingColourName = value; }
		}

		public static TintingColour FromXMLParameters(TintingColourXMLParameters xmlParams)
		{
			Colour colour = Colour.FromXMLParameters(xmlParams.ColourParameters);
			TintingColour tint = new TintingColour();
			tint.Red = colour.Red;
			tint.Green = colour.Green;
			tint.Blue = colour.Blue;
			tint.TintingColourName = xmlParams.TintingColourName;
			return tint;
		}

		/// <summary>
		/// Gets the code that creates an object of this colour with the size of the luminance
		/// object, one plane per colour channel.
		/// </summary>
		public string GetCreationScriptCode(string scriptTargetObjectName, string lumaObjectName)
		{
			string blank = "float(" + lumaObjectName + ") * 0.0";
			return scriptTargetObjectName + " = cat(cat(" + blank + " + " + FormatConverter.FloatToString(Red)
				+ ", " + blank + " + " + FormatConverter.FloatToString(Green) + ", axis = z), "
				+ blank + " + " + FormatConverter.FloatToString(Blue) + ", axis = z)" + Environment.NewLine;
		}
	}
}
