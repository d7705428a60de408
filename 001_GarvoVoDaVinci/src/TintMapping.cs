namespace GarvoVo.DaVinci
{
	/// <summary>
	/// Maps a band or channel to a tinting colour or, for gradient mappings, to a colour gradient
	/// named by TintName.
	/// </summary>
	public class TintMapping
	{
		public CustomChannelReference Channel = new CustomChannelReference();
		public string TintName = "";
		public bool IncludeInSecondOrderImages = false;
	}
}
