namespace GarvoVo.DaVinci
{
	/// <summary>
	/// Modes of processing for new XML dynamic colour specification part of DaVinci Pseudocolour Composer
	/// </summary>
	public enum DCSMode
	{
		/// <summary>
		/// Regular greyscale to pseudocolour mapping
		/// </summary>
		Standard = 0,

		/// <summary>
		/// Running greyscale to pseudocolour mapping
		/// </summary>
		Running = 1
	}
}
