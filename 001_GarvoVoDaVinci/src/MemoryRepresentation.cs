using System;

namespace GarvoVo.DaVinci
{
	/// <summary>
	/// Options for representation of memory sizes
	/// </summary>
	public enum MemoryRepresentation
	{
		/// <summary>
		/// Memory sizes are measured in powers of two
		/// </summary>
		PowerOfTwo = 0,

		/// <summary>
		/// Memory sizes are measured in powers of ten
		/// </summary>
		PowerOfTen = 1
	}
}
