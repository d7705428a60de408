using System;

namespace GarvoVo.DaVinci
{
	/// <summary>
	/// Data structure to hold script code and related information.
	/// </summary>
	public struct ScriptQuantum
	{
		/// <summary>
		/// Set to true if this script has been executed; false if not.
		/// </summary>
		public bool Executed;

		/// <summary>
		/// String containing the code for this script.
		/// </summary>
		public string ScriptText;

		/// <summary>
		/// The name of the section of the TMSB file to which this script belongs.
		/// </summary>
		public string SectionName;

		/// <summary>
		/// The name of the image to be output by this script.
		/// </summary>
		public string ImageName;

		/// <summary>
		/// The number of the first subimage to be output by this script (in case of multipage or spectral TIFFs).
		/// </summary>
		public int FirstImageNumber;

		/// <summary>
		/// The number of the last subimage to be output by this script (in case of multipage or spectral TIFFs).
		/// </summary>
		public int LastImageNumber;

		/// <summary>
		/// The total number of images to be output by this script.
		/// </summary>
		public int TotalImages;

		/// <summary>
		/// The names of any images required by this script.
		/// </summary>
		public string[] RequiredImages;

		/// <summary>
		/// The names of any output images produced by this script.
		/// </summary>
		public string[] OutputImages;
	}
}
