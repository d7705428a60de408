namespace GarvoVo.DaVinci
{
	/// <summary>
	/// The file that holds one image of a spectral band, and the plane of that file to use.
	/// </summary>
	public class SpectralBandData
	{
		/// <summary>
		/// The path of the image file. Empty means that no file is set.
		/// </summary>
		public string FileName = "";

		/// <summary>
		/// The plane of the file in the form [0,0,x], where x is the plane number.
		/// </summary>
		public string Plane = "[0,0,0]";
	}
}
