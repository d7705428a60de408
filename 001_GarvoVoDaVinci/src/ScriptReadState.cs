namespace GarvoVo.DaVinci
{
	/// <summary>
	/// State while reading script code.
	/// </summary>
	public enum ScriptReadState
	{
		/// <summary>
		/// Code outside an item generation block, or before a generation block begins
		/// </summary>
		Default = 0,

		/// <summary>
		/// Inside an image generation block
		/// </summary>
		Image = 1,

		/// <summary>
		/// Inside a multi-image generation block
		/// </summary>
		MultiImage = 2,

		/// <summary>
		/// Inside an unknown block
		/// </summary>
		OtherContent = 3
	}
}
