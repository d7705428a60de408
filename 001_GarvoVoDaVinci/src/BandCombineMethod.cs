using System;

namespace GarvoVo.DaVinci
{
	/// <summary>
	/// Method for combining the data from two or more spectral bands when generating a pseudo-colour.
	/// </summary>
	[Flags]
	public enum BandCombineMethod
	{
		/// <summary>
		/// Bands are not combined at all.
		/// </summary>
		None = 0,

		/// <summary>
		/// Combine using minimum values.
		/// </summary>
		Minimum = 0x00000001,

		/// <summary>
		/// Combine using maximum values.
		/// </summary>
		Maximum = 0x00000002,

		/// <summary>
		/// Combine using average values.
		/// </summary>
		Average = 0x00000004,

		/// <summary>
		/// Combine using average deviations.
		/// </summary>
		AverageDeviation = 0x00000008,

		/// <summary>
		/// Combine using standard deviations.
		/// </summary>
		StandardDeviation = 0x00000010,

		/// <summary>
		/// Combine using variances.
		/// </summary>
		Variance = 0x00000020,

		/// <summary>
		/// Combine using skewnesses.
		/// </summary>
		Skewness = 0x00000040,

		/// <summary>
		/// Combine using kurtoses.
		/// </summary>
		Kurtosis = 0x00000080,

		/// <summary>
		/// Combine using median values.
		/// </summary>
		Median = 0x00000100,

		/// <summary>
		/// Combine using absolute difference between highest and lowest values.
		/// </summary>
		Range = 0x00000200,

		/// <summary>
		/// Combine using lowest-value pixels that are farthest from the average values of all bands. For each pixel, the value is taken from the band whose value is the minimum of all minimum values farthest from the average value.
		/// </summary>
		FarthestFromAverageMin = 0x00000400,

		/// <summary>
		/// Combine using highest-value pixels that are farthest from the average values of all bands. For each pixel, the value is taken from the band whose value is the maximum of all maximum values farthest from the average value.
		/// </summary>
		FarthestFromAverageMax = 0x00000800,

		/// <summary>
		/// Combine using lowest-value pixels that are farthest from the median values of all bands. For each pixel, the value is taken from the band whose value is the minimum of all minimum values farthest from the median value.
		/// </summary>
		FarthestFromMedianMin = 0x00001000,

		/// <summary>
		/// Combine using highest-value pixels that are farthest from the median values of all bands. For each pixel, the value is taken from the band whose value is the maximum of all maximum values farthest from the median value.
		/// </summary>
		FarthestFromMedianMax = 0x00002000,

		/// <summary>
		/// Combine using lowest-value pixels that are closest to the average values of all bands. For each pixel, the value is taken from the band whose value is the minimum of all minimum values closest to the average value.
		/// </summary>
		ClosestToAverageMin = 0x00004000,

		/// <summary>
		/// Combine using highest-value pixels that are closest to the average values of all bands. For each pixel, the value is taken from the band whose value is the maximum of all maximum values closest to the average value.
		/// </summary>
		ClosestToAverageMax = 0x00008000,

		/// <summary>
		/// Combine bands using a ratio calculated from the original values.
		/// </summary>
		Ratio = 0x00080000,

		/// <summary>
		/// Combine bands using a difference calculated from the original values.
		/// </summary>
		Difference = 0x00100000,

		/// <summary>
		/// Combine bands using a normalized difference calculated from the original values.
		/// </summary>
		NormalizedDifference = 0x00200000,

		/// <summary>
		/// Combine bands using a normalized difference that is centered on zero (which will appear grey),
		/// so that the full range of values will contain both negative and positive values and will
		/// be centered on the half-way mark between the original minimum and maximum values.
		/// </summary>
		NormalizedDifferenceCenteredOnZeroPointFive = 0x00400000,

		/// <summary>
		/// Combine these bands to produce a weighted average of brightness.
		/// </summary>
		Luminance = 0x20000000,

		/// <summary>
		/// Combine these bands using a custom combination method.
		/// </summary>
		Custom = 0x40000000
	}
}
