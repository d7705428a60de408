/*
 * Lists predefined bands as one enum, each member a distinct consecutive integer code from 1
 * through 62 with None at zero, ordered from radio through microwave, infrared, visible,
 * ultraviolet, X-ray and gamma ray, then non-spectral sources and nine user-defined slots.
 */
using System;

namespace GarvoVo.DaVinci
{
	/// <summary>
	/// Predefined spectral bands
	/// </summary>
	[Flags]
	public enum SpecialBandName
	{
		/// <summary>
		/// None at zero marks an unset band and is the default value of a field of this type.
		/// </summary>
		None = 0,
		RadioELF = 0x00000001,
		RadioSLF = 0x00000002,
		RadioULF = 0x00000003,
		RadioVLF = 0x00000004,
		RadioLF = 0x00000005,
		RadioMF = 0x00000006,
		RadioHF = 0x00000007,
		RadioVHF = 0x00000008,
		RadioUHF = 0x00000009,
		RadioSHF = 0x0000000a,
		RadioEHF = 0x0000000b,
		RadioNonSpecific = 0x0000000c,
		Radar = 0x0000000d,
		MicrowavePBand = 0x0000000e,
		MicrowaveLBand = 0x0000000f,
		MicrowaveSBand = 0x00000010,
		MicrowaveCBand = 0x00000011,
		MicrowaveXBand = 0x00000012,
		MicrowaveKBand = 0x00000013,
		MicrowaveQBand = 0x00000014,
		MicrowaveVBand = 0x00000015,
		MicrowaveWBand = 0x00000016,
		MicrowaveNonspecific = 0x00000017,
		Terahertz = 0x00000018,
		ThermalInfrared = 0x00000019,
		FarInfraredNonspecific = 0x0000001a,
		MidInfrared2220nm = 0x0000001b,
		MidInfrared1625nm = 0x0000001c,
		MidInfraredNonspecific = 0x0000001d,
		NearInfrared700nm = 0x0000001e,
		NearInfrared825nm = 0x0000001f,
		NearInfrared950nm = 0x00000020,
		NearInfraredNonspecific = 0x00000021,
		/// <summary>
		/// Visible colours run from Red at 34 to Violet at 39.
		/// </summary>
		Red = 0x00000022,
		Orange = 0x00000023,
		Yellow = 0x00000024,
		Green = 0x00000025,
		Blue = 0x00000026,
		Violet = 0x00000027,
		UltravioletA = 0x00000028,
		UltravioletB = 0x00000029,
		UltravioletC = 0x0000002a,
		ExtremeUltraviolet = 0x0000002b,
		SoftXRay = 0x0000002c,
		HardXRay = 0x0000002d,
		GammaRay = 0x0000002e,
		/// <summary>
		/// Codes from here on name data sources outside the electromagnetic spectrum.
		/// </summary>
		Elevation = 0x0000002f,
		Sonar = 0x00000030,
		Proton = 0x00000031,
		Neutron = 0x00000032,
		Electron = 0x00000033,
		Neutrino = 0x00000034,
		Quark = 0x00000035,
		/// <summary>
		/// The nine user-defined codes, 54 through 62, carry no fixed band meaning here.
		/// </summary>
		UserDefined1 = 0x00000036,
		UserDefined2 = 0x00000037,
		UserDefined3 = 0x00000038,
		UserDefined4 = 0x00000039,
		UserDefined5 = 0x0000003a,
		UserDefined6 = 0x0000003b,
		UserDefined7 = 0x0000003c,
		UserDefined8 = 0x0000003d,
		UserDefined9 = 0x0000003e
	}
}
