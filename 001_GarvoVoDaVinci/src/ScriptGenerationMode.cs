namespace GarvoVo.DaVinci
{
	/// <summary>
	/// An enumeration of options for generating Shiva Skript files.
	/// </summary>
	public enum ScriptGenerationMode
	{
		/// <summary>
		/// Never generate the script. Only compile the script that already exists.
		/// </summary>
		Never = 0,

		/// <summary>
		/// Always generate a new script file.
		/// </summary>
		Always = 1,
		
		/// <summary>
		/// Only generate a script file if it doesn't already exist.
		/// </summary>
		IfNotAlreadyPresent = 2
	}
}
