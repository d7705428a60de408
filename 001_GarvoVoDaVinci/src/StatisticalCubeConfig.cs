/*
 * Holds the settings for one statistical cube: a name, a window size, a flag, the input and output
 * transformation profiles and a growing list of combined-band configurations. Both constructors
 * leave the two transformation collections non-null and the band list empty. Band configurations
 * are added one at a time and are kept unique by their band-combine method.
 */
using System;

namespace GarvoVo.DaVinci
{
	public class StatisticalCubeConfig
	{
		protected string _CubeName;
		protected int _WindowSize;
		protected bool _UseAsThreeChannelChannels;
		protected CombinedBandConfig[] _CombinedBandConfigurations;
		protected TransformationProfileCollection _InputTransformations;
		protected TransformationProfileCollection _OutputTransformations;

		public string CubeName
		{
			get
			{
				return _CubeName;
			}
			set
			{
				_CubeName = value;
			}
		}

		public int WindowSize
		{
			get
			{
				return _WindowSize;
			}
			set
			{
				_WindowSize = value;
			}
		}

		public bool UseAsThreeChannelChannels
		{
			get
			{
				return _UseAsThreeChannelChannels;
			}
			set
			{
				_UseAsThreeChannelChannels = value;
			}
		}

		/// <summary>
		/// Has no setter, so entries are added only through AddStatisticalGreyscaleConfiguration;
		/// the returned array is the stored one, not a copy.
		/// </summary>
		public CombinedBandConfig[] CombinedBandConfigurations
		{
			get
			{
				return _CombinedBandConfigurations;
			}
		}

		public TransformationProfileCollection InputTransformations
		{
			get
			{
				return _InputTransformations;
			}
			set
			{
				_InputTransformations = value;
			}
		}

		public TransformationProfileCollection OutputTransformations
		{
			get
			{
				return _OutputTransformations;
			}
			set
			{
				_OutputTransformations = value;
			}
		}

		public StatisticalCubeConfig()
		{
			// Starts with an empty array rather than null, so the lookup and resize in the add
			// method work before anything is added.
			_CombinedBandConfigurations = new CombinedBandConfig[0];
			UseAsThreeChannelChannels = false;
			CubeName = "";
			WindowSize = 1;

			InputTransformations = new TransformationProfileCollection();
			OutputTransformations = new TransformationProfileCollection();

		}

		/// <summary>
		/// Chains to the parameterless constructor so the defaults exist before the name and window
		/// size are replaced; windowSize is stored without any range check.
		/// </summary>
		public StatisticalCubeConfig(string cubeName, int windowSize) : this()
		{
			CubeName = cubeName;
			WindowSize = windowSize;
		}

		public bool ContainsBandCombineMethod(BandCombineMethod method)
		{
			return CombinedBandConfig.ArrayContainsBandCombineMethod(_CombinedBandConfigurations, method);
		}

		public void AddStatisticalGreyscaleConfiguration(CombinedBandConfig newConfig)
		{
			// A null newConfig throws a NullReferenceException here, before the array changes.
			if(ContainsBandCombineMethod(newConfig.BandCombineMode))
			{
				throw new System.ArgumentException("An attempt was made to add an additional statistical greyscale variation based on the '" + newConfig.BandCombineMode + "' method. Multiple variations using the same combination method are not currently supported.");
			}

			// Grows the array by exactly one slot and copies the old entries, so configurations
			// keep the order in which they were added.
			Array.Resize(ref _CombinedBandConfigurations, _CombinedBandConfigurations.Length + 1);
			_CombinedBandConfigurations[_CombinedBandConfigurations.Length - 1] = newConfig;
		}
	}
}
