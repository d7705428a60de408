using System.Collections.Generic;

namespace GarvoVo.DaVinci
{
	/// <summary>
	/// A named value from the processing configuration. Global script post-processing replaces
	/// each %Name% in the generated script code with the value.
	/// </summary>
	public class ScriptVariable
	{
		public string Name = "";
		public string Value = "";
	}

	public class ScriptVariableCollection : List<ScriptVariable>
	{
	}
}
