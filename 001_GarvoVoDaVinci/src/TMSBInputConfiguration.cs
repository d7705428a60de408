using System;
using System.Collections;
using System.IO;

namespace GarvoVo.DaVinci
{
	/// <summary>
	/// The spectral bands of the input images, and which of them are red, green and blue. The
	/// band files are names (or wildcard patterns) relative to an input directory until
	/// CreateActualizedInputConfig resolves them against one.
	/// </summary>
	public class TMSBInputConfiguration
	{
		protected SpectralBand[] _SpectralBands = new SpectralBand[0];
		protected string _RedBandName = "";
		protected string _GreenBandName = "";
		protected string _BlueBandName = "";

		public SpectralBand[] SpectralBands
		{
			get { return _SpectralBands; }
			set { _SpectralBands = value; }
		}

		public string RedBandName
		{
			get { return _RedBandName; }
			set { _RedBandName = value; }
		}

		public string GreenBandName
		{
			get { return _GreenBandName; }
			set { _GreenBandName = value; }
		}

		public string BlueBandName
		{
			get { return _BlueBandName; }
			set { _BlueBandName = value; }
		}

		public void AddSpectralBand(SpectralBand newBand)
		{
			foreach (SpectralBand band in _SpectralBands)
			{
				if (band.BandName == newBand.BandName)
				{
					throw new ArgumentException("The input configuration already contains a band named '" + newBand.BandName + "'.");
				}
			}
			Array.Resize(ref _SpectralBands, _SpectralBands.Length + 1);
			_SpectralBands[_SpectralBands.Length - 1] = newBand;
		}

		public SpectralBand[] GetBandsByCategory(BandCategory category)
		{
			ArrayList bands = new ArrayList();
			foreach (SpectralBand band in _SpectralBands)
			{
				if (band.IsBandMember(category))
				{
					bands.Add(band);
				}
			}
			return (SpectralBand[])bands.ToArray(typeof(SpectralBand));
		}

		public bool ContainsSpecialSpectralBand(SpecialBandName name)
		{
			foreach (SpectralBand band in _SpectralBands)
			{
				if (band.SpecialBandNames == name)
				{
					return true;
				}
			}
			return false;
		}

		public SpectralBand GetSpecialSpectralBand(SpecialBandName name)
		{
			foreach (SpectralBand band in _SpectralBands)
			{
				if (band.SpecialBandNames == name)
				{
					return band;
				}
			}
			throw new ArgumentException("The input configuration does not contain a band named as the special band '" + name.ToString() + "'.");
		}

		/// <summary>
		/// Builds a copy of the configuration whose band files are the files of the specified
		/// directory: each name is matched in that directory (wildcards allowed, first match in
		/// name order). A band whose primary and secondary files are both missing is left out.
		/// </summary>
		public static TMSBInputConfiguration CreateActualizedInputConfig(TMSBInputConfiguration config, string directory)
		{
			TMSBInputConfiguration actualConfig = new TMSBInputConfiguration();
			actualConfig.RedBandName = config.RedBandName;
			actualConfig.GreenBandName = config.GreenBandName;
			actualConfig.BlueBandName = config.BlueBandName;
			foreach (SpectralBand band in config.SpectralBands)
			{
				SpectralBand actualBand = new SpectralBand(band, false);
				for (int i = 0; i < 2; i++)
				{
					string fileName = band.BandData[i].FileName;
					if (fileName == "" || !Directory.Exists(directory))
					{
						continue;
					}
					string[] matches = Directory.GetFiles(directory, fileName);
					if (matches.Length > 0)
					{
						Array.Sort(matches, StringComparer.Ordinal);
						if (i == 0)
						{
							actualBand.SetPrimaryImageData(matches[0], band.BandData[i].Plane);
						}
						else
						{
							actualBand.SetSecondaryImageData(matches[0], band.BandData[i].Plane);
						}
					}
				}
				if (actualBand.HasPrimaryImage || actualBand.HasSecondaryImage)
				{
					actualConfig.AddSpectralBand(actualBand);
				}
			}
			return actualConfig;
		}
	}
}
