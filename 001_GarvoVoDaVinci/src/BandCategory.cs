using System;

namespace GarvoVo.DaVinci
{
	/// <summary>
	/// Categories for spectral bands.
	/// </summary>
	[Flags]
	public enum BandCategory
	{
		/// <summary>
		/// Each category is a single bit, so categories can be combined: NearInfrared | Derived is
		/// 0x00010010.
		/// </summary>
		None = 0,
		Radio = 0x00000001,
		Microwave = 0x00000002,
		FarInfrared = 0x00000004,
		MidInfrared = 0x00000008,
		NearInfrared = 0x00000010,
		HumanVisible = 0x00000020,
		Ultraviolet = 0x00000040,
		XRay = 0x00000080,
		GammaRay = 0x00000100,

		/// <summary>
		/// This band was derived from one or more other bands.
		/// </summary>
		Derived = 0x00010000
	}
}
