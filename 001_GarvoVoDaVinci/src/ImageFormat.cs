using System.Xml;

using GarvoVo.DaVinci;

namespace GarvoVo.DaVinci
{
	/// <summary>
	/// Image formats that can be used to save the pseudocoloured file.
	/// </summary>
	public enum ImageFormat
	{
		/// <summary>
		/// TIFF format
		/// <seealso cref="IUVIfileInterface.ProcessOutputImage(XmlNode, string, string)">IUVIfileInterface.ProcessOutputImage</seealso>
		/// </summary>
		TIFF = 0,

		/// <summary>
		/// PNG format
		/// <seealso cref="IUVIfileInterface.ProcessOutputImage(XmlNode, string, string)">IUVIfileInterface.ProcessOutputImage</seealso>
		/// </summary>
		PNG = 1,

		/// <summary>
		/// JPEG format
		/// <seealso cref="IUVIfileInterface.ProcessOutputImage(XmlNode, string, string)">IUVIfileInterface.ProcessOutputImage</seealso>
		/// </summary>
		JPEG = 2
	}
}
