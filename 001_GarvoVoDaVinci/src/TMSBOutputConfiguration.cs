namespace GarvoVo.DaVinci
{
	/// <summary>
	/// Where and in which formats the output images are written.
	/// </summary>
	public class TMSBOutputConfiguration
	{
		/// <summary>
		/// Every image is written once in each of these formats.
		/// </summary>
		public ImageFormat[] OutputFormats = new ImageFormat[] { ImageFormat.PNG };

		/// <summary>
		/// When set, a three-channel image of exactly the red, green and blue bands loses its
		/// false-colour prefix.
		/// </summary>
		public bool RenameRGBFiles = false;

		/// <summary>
		/// The output images and the script go into this subdirectory of each input directory.
		/// </summary>
		public string OutputDirectoryName = "TMSB";
	}
}
