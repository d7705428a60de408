using System;
using System.Collections;

namespace GarvoVo.DaVinci
{
	/// <summary>
	/// A list of spectral bands, each with a flag telling whether it is used. The flags start all
	/// set and IncrementFlags steps through every combination that keeps the first band, in the
	/// way a binary number counts down, until the first flag clears.
	/// </summary>
	public class SpectralBandFlagList
	{
		protected ArrayList _Bands = new ArrayList();

		public void AddBand(SpectralBand band)
		{
			SpectralBandWithFlag bandWithFlag = new SpectralBandWithFlag();
			bandWithFlag.Band = band;
			bandWithFlag.Flag = true;
			_Bands.Add(bandWithFlag);
		}

		public SpectralBandWithFlag GetBand(int index)
		{
			return (SpectralBandWithFlag)_Bands[index];
		}

		public int GetLength()
		{
			return _Bands.Count;
		}

		/// <summary>
		/// Clears the last set flag and sets every flag after it. For example 1,1,0 becomes 1,0,1.
		/// </summary>
		public void IncrementFlags()
		{
			for (int i = _Bands.Count - 1; i >= 0; i--)
			{
				SpectralBandWithFlag bandWithFlag = GetBand(i);
				bandWithFlag.Flag = !bandWithFlag.Flag;
				_Bands[i] = bandWithFlag;
				if (!bandWithFlag.Flag)
				{
					return;
				}
			}
		}
	}
}
