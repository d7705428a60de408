using System;
using System.Collections;
using System.Text.RegularExpressions;
using System.IO;

namespace GarvoVo.DaVinci
{
	/// <summary>
	/// One spectral band with a primary image reference at index 0 and a backup at index 1. It also
	/// carries category and special-name bitmasks and a list of band names it cannot be combined
	/// with.
	/// </summary>
	public class SpectralBand : IComparable
	{
		/// <summary>
		/// The whole string must be a plane such as "[0,0,5]" or "[0,0,12]".
		/// </summary>
		protected const string _PlaneValidationRegex = @"^\[0,0,[0-9]+\]$";

		protected int _BandNumber;
		protected string _BandName;
		protected BandCategory _BandCategories;
		protected SpecialBandName _SpecialBandNames;
		protected SpectralBandData[] _BandData;
		protected bool _UseAsLumaChannel;
		protected bool _UseAsThreeChannelChannel;
		protected TransformationProfileCollection _InputTransformations;
		protected ArrayList _MutuallyExclusiveBandNames;

		public SpectralBandData[] BandData
		{
			get { return _BandData; }
			set { _BandData = value; }
		}
		public int BandNumber
		{
			get { return _BandNumber; }
			set { _BandNumber = value; }
		}
		public string BandName
		{
			get { return _BandName; }
			set { _BandName = value; }
		}
		public BandCategory BandCategories
		{
			get { return _BandCategories; }
			set { _BandCategories = value; }
		}
		public SpecialBandName SpecialBandNames
		{
			get { return _SpecialBandNames; }
			set { _SpecialBandNames = value; }
		}
		public bool UseAsLumaChannel
		{
			get { return _UseAsLumaChannel; }
			set { _UseAsLumaChannel = value; }
		}
		public bool UseAsThreeChannelChannel
		{
			get { return _UseAsThreeChannelChannel; }
			set { _UseAsThreeChannelChannel = value; }
		}
		public TransformationProfileCollection InputTransformations
		{
			get { return _InputTransformations; }
			set { _InputTransformations = value; }
		}
		public ArrayList MutuallyExclusiveBandNames
		{
			get { return _MutuallyExclusiveBandNames; }
			set { _MutuallyExclusiveBandNames = value; }
		}

		public SpectralBand(int bandNumber, string bandName)
		{
			_BandNumber = bandNumber;
			_BandName = bandName;
			_BandCategories = BandCategory.None;
			_SpecialBandNames = SpecialBandName.None;
			// The array always has exactly two slots, and both start as empty data objects. The
			// rest of the class indexes 0 and 1 without null checks.
			_BandData = new SpectralBandData[2];
			_BandData[0] = new SpectralBandData();
			_BandData[1] = new SpectralBandData();
			_UseAsLumaChannel = true;
			_UseAsThreeChannelChannel = true;
			InputTransformations = new TransformationProfileCollection();
			_MutuallyExclusiveBandNames = new ArrayList();
		}
		public SpectralBand(SpectralBand templateBand, bool copyBandData)
			: this(templateBand.BandNumber, templateBand.BandName)
		{
			if (copyBandData)
			{
				// The array is copied, so setting image data on either band leaves the other's alone.
				_BandData = (SpectralBandData[])templateBand.BandData.Clone();
			}
			_BandCategories = templateBand.BandCategories;
			_SpecialBandNames = templateBand.SpecialBandNames;
			_UseAsLumaChannel = templateBand.UseAsLumaChannel;
			_UseAsThreeChannelChannel = templateBand.UseAsThreeChannelChannel;
			// The transformations and the mutually exclusive list are shared references, not
			// copies, whatever copyBandData says.
			InputTransformations = templateBand.InputTransformations;
			_MutuallyExclusiveBandNames = templateBand.MutuallyExclusiveBandNames;
		}
		public SpectralBand(string bandName)
			: this(0, bandName)
		{
		}
		public SpectralBand()
			: this(0, "")
		{
		}

		/// <summary>
		/// Uses a bitmask operation to determine if this spectral band is a member of
		/// the specified band category. 
		/// </summary>
		/// <param name="category">The category being tested</param>
		/// <returns>An indication of whether or not this spectral band is a member of the specified category</returns>
		public bool IsBandMember(BandCategory category)
		{
			// True only when every bit of category is set. Passing a combination of flags
			// therefore requires all of them, and passing None always returns true.
			if ((this.BandCategories & category) == category)
			{
				return true;
			}
			else
				return false;
		}

		/// <summary>
		/// Adds the spectral band to the specified category.
		/// </summary>
		/// <param name="category">A category to which the spectral band should be added</param>
		public void AddToBandCategory(BandCategory category)
		{
			this.BandCategories |= category;
		}

		/// <summary>
		/// Removes the spectral band from the specified category.
		/// </summary>
		/// <param name="category">A category from which the spectral band should be removed</param>
		public void RemoveFromBandCategory(BandCategory category)
		{
			this.BandCategories &= ~category;
		}

		/// <summary>
		/// Sets the primary image reference for this spectral band.
		/// </summary>
		/// <param name="fileName">The path to the image file</param>
		/// <param name="plane">The plane number for multi-page files, in the format expected by DaVinci, such as [0,0,5]</param>
		public void SetPrimaryImageData(string fileName, string plane)
		{
			SetImageData(0, fileName, plane);
		}

		/// <summary>
		/// Sets the primary image reference for this spectral band.
		/// </summary>
		/// <param name="band">A populated SpectralBandData object.</param>
		public void SetPrimaryImageData(SpectralBandData band)
		{
			SetImageData(0, band);
		}

		/// <summary>
		/// Sets the backup image reference for this spectral band.
		/// </summary>
		/// <param name="fileName">The path to the image file</param>
		/// <param name="plane">The plane number for multi-page files, in the format expected by DaVinci, such as [0,0,5]</param>
		public void SetSecondaryImageData(string fileName, string plane)
		{
			SetImageData(1, fileName, plane);
		}

		/// <summary>
		/// Sets the backup image reference for this spectral band.
		/// </summary>
		/// <param name="band">A populated SpectralBandData object</param>
		public void SetSecondaryImageData(SpectralBandData band)
		{
			SetImageData(1, band);
		}

		/// <summary>
		/// Sets the image data at the specified index.
		/// </summary>
		/// <param name="imageNumber">The index in the image data array which should be populated</param>
		/// <param name="fileName">The path to the image file</param>
		/// <param name="plane">The plane number for multi-page files, in the format expected by DaVinci, such as [0,0,5]</param>
		protected void SetImageData(int imageNumber, string fileName, string plane)
		{
			// Kept so it can be restored if validation throws. The restore is a no-op, since the
			// slot is only assigned after validation succeeds.
			SpectralBandData originalData = _BandData[imageNumber];

			try
			{
				SpectralBandData newData = CreateAndValidateSpectralBand(fileName, plane);

				SetImageData(imageNumber, newData);
			}
			catch (Exception ex)
			{
				_BandData[imageNumber] = originalData;

				// Relies on a fresh data object having an empty FileName, which marks the slot as
				// unset.
				if (originalData.FileName == "")
				{
					throw new ArgumentException("The specified image data was invalid. No previous values were present, so the values are still null.", ex);
				}
				else
				{
					throw new ArgumentException("The specified image data was invalid. The previous values were retained.", ex);
				}
			}
		}
		protected void SetImageData(int imageNumber, SpectralBandData band)
		{
			// This overload checks only the plane string, not that the file exists.
			if (!IsValidPlaneString(band.Plane))
				throw new FormatException("The value specified for the image plane of the file '" + band.FileName + "' ('" + band.Plane + "') does not appear valid. The value should be in the format [0,0,x], where 'x' denotes the image plane number.");

			_BandData[imageNumber] = band;
		}

		/// <summary>
		/// Determines if the primary image for this spectral band is valid.
		/// </summary>
		/// <returns>True if the primary image appears to be valid; otherwise, false.</returns>
		public bool HasPrimaryImage
		{
			get
			{
				// An empty FileName means "not set"; no check is made that the file still exists.
				if (_BandData[0].FileName != "")
					return true;
				else
					return false;
			}
		}
		/// <summary>
		/// Determines if the secondary image for this spectral band is valid.
		/// </summary>
		/// <returns>True if the secondary image appears to be valid; otherwise, false.</returns>
		public bool HasSecondaryImage
		{
			get
			{
				if (_BandData[1].FileName != "")
					return true;
				else
					return false;
			}
		}

		/// <summary>
		/// Returns the primary image reference for this spectral band. If no primary image reference has been provided, this
		/// method returns a secondary reference. If neither a primary nor secondary image reference have been provided, this
		/// method throws an exception.
		/// </summary>
		/// <returns>SpectralBandData object that references an image file</returns>
		public SpectralBandData GetPrimaryImageData()
		{
			// Falls back to the backup image, so callers may receive index 1 even when they ask
			// for the primary image.
			if (_BandData[0].FileName != "")
			{
				return _BandData[0];
			}
			else if (_BandData[1].FileName != "")
			{
				return _BandData[1];
			}
			else
			{
				throw new Exception("The spectral band '" + _BandName + "' (band number " + _BandNumber.ToString() + ") does not contain a primary or secondary file reference.");
			}
		}

		/// <summary>
		/// Returns the secondary image reference for this spectral band. If no secondary image reference has been provided, this
		/// method returns a primary reference. If neither a primary nor secondary image reference have been provided, this
		/// method throws an exception.
		/// </summary>
		/// <returns>SpectralBandData object that references an image file</returns>
		public SpectralBandData GetSecondaryImageData()
		{
			// Mirror of GetPrimaryImageData with the order of the two slots reversed.
			if (_BandData[1].FileName != "")
			{
				return _BandData[1];
			}
			else if (_BandData[0].FileName != "")
			{
				return _BandData[0];
			}
			else
			{
				throw new Exception("The spectral band '" + _BandName + "' (band number " + _BandNumber.ToString() + ") does not contain a primary or secondary file reference.");
			}
		}

		/// <summary>
		/// Creates a populated SpectralBandData object that references the specified file
		/// and image plane number. This method validates the image file and image plane number.
		/// </summary>
		/// <param name="fileName">The path to the image file</param>
		/// <param name="plane">The plane number for multi-page files, in the format expected by DaVinci, such as [0,0,5]</param>
		/// <returns>A populated SpectralBandData object</returns>
		protected SpectralBandData CreateAndValidateSpectralBand(string fileName, string plane)
		{
			SpectralBandData newBand = new SpectralBandData();

			// A relative fileName is resolved against the process's current directory, which is
			// why the message reports it.
			if (!File.Exists(fileName))
				throw new FileNotFoundException("The file '" + fileName + "' was not found in the working directory (" + Directory.GetCurrentDirectory() + ").");

			newBand.FileName = fileName;

			if (!IsValidPlaneString(plane))
				throw new FormatException("The value specified for the image plane (" + plane + ") does not appear valid. The value should be in the format [0,0,x], where 'x' denotes the image plane number.");

			newBand.Plane = plane;

			return newBand;
		}

		/// <summary>
		/// Determines if the specified string appears to be a valid image plane reference for DaVinci.
		/// </summary>
		/// <param name="plane">A string representation of a DaVinci image plane</param>
		/// <returns>True if the specified plane appears to be valid; otherwise false.</returns>
		public static bool IsValidPlaneString(string plane)
		{
			Regex planeValidator = new Regex(_PlaneValidationRegex);

			if (!planeValidator.IsMatch(plane))
				return false;
			else
				return true;
		}

		/// <summary>
		/// Implements IComparable.CompareTo
		/// </summary>
		/// <param name="obj">An object to compare to this instance</param>
		/// <returns>A value less than zero, zero, or greater than zero to indicate whether the specified object should come before, in the same order as, or
		/// after this object in a sorted list.</returns>
		public int CompareTo(object obj)
		{
			if (obj is SpectralBand)
			{
				SpectralBand obj2 = (SpectralBand)obj;

				if (obj2.BandNumber != this.BandNumber)
				{
					// Orders by band number first and by name only as a tiebreak. For example,
					// band 2 "Z" sorts before band 10 "A".
					return this.BandNumber.CompareTo(obj2.BandNumber);
				}

				return this.BandName.CompareTo(obj2.BandName);
			}
			else // has to be a string
			{
				// Any non-band argument is compared through its ToString, so a null obj throws
				// here.
				return this.BandName.CompareTo(obj.ToString());
			}
		}

		public string[] GetMutuallyExclusiveBandList()
		{
			string exampleString = "";
			// The empty string only supplies typeof(string). The cast throws if the list holds
			// anything other than strings.
			return (string[])MutuallyExclusiveBandNames.ToArray(exampleString.GetType());
		}

		public bool IsMutuallyExclusiveWithBand(string bandName)
		{
			// Lookup is case-sensitive, unlike the parsers in this class.
			if (MutuallyExclusiveBandNames.Contains(bandName))
			{
				return true;
			}
			else
				return false;
		}

		public void AddMutuallyExclusiveBand(string newBandName)
		{
			// Prevents duplicates so each name appears at most once in the exclusive list.
			if (!MutuallyExclusiveBandNames.Contains(newBandName))
			{
				MutuallyExclusiveBandNames.Add(newBandName);
			}
		}

		public static BandCategory BandCategoryFromString(string categoryName)
		{
			// Case and surrounding whitespace are ignored; None and combinations of flags cannot
			// be parsed.
			switch (categoryName.Trim().ToLower())
			{
				case "radio":
					return BandCategory.Radio;
				case "microwave":
					return BandCategory.Microwave;
				case "farinfrared":
					return BandCategory.FarInfrared;
				case "midinfrared":
					return BandCategory.MidInfrared;
				case "nearinfrared":
					return BandCategory.NearInfrared;
				case "humanvisible":
					return BandCategory.HumanVisible;
				case "ultraviolet":
					return BandCategory.Ultraviolet;
				case "xray":
					return BandCategory.XRay;
				case "gammaray":
					return BandCategory.GammaRay;
				case "derived":
					return BandCategory.Derived;
				default:
					throw new ArgumentException("The string '" + categoryName + "' could not be converted to a recognized spectral band category.");
			}
		}

		public static SpecialBandName SpecialBandNameFromString(string name)
		{
			// Case and surrounding whitespace are ignored; None cannot be parsed and anything
			// unlisted throws.
			switch (name.Trim().ToLower())
			{
				case "radioelf":
					return SpecialBandName.RadioELF;
				case "radioslf":
					return SpecialBandName.RadioSLF;
				case "radioulf":
					return SpecialBandName.RadioULF;
				case "radiovlf":
					return SpecialBandName.RadioVLF;
				case "radiolf":
					return SpecialBandName.RadioLF;
				case "radiomf":
					return SpecialBandName.RadioMF;
				case "radiohf":
					return SpecialBandName.RadioHF;
				case "radiovhf":
					return SpecialBandName.RadioVHF;
				case "radiouhf":
					return SpecialBandName.RadioUHF;
				case "radioshf":
					return SpecialBandName.RadioSHF;
				case "radioehf":
					return SpecialBandName.RadioEHF;
				case "radar":
					return SpecialBandName.Radar;
				case "radiononspecific":
					return SpecialBandName.RadioNonSpecific;
				case "microwavepband":
					return SpecialBandName.MicrowavePBand;
				case "microwavelband":
					return SpecialBandName.MicrowaveLBand;
				case "microwavesband":
					return SpecialBandName.MicrowaveSBand;
				case "microwavecband":
					return SpecialBandName.MicrowaveCBand;
				case "microwavexband":
					return SpecialBandName.MicrowaveXBand;
				case "microwavekband":
					return SpecialBandName.MicrowaveKBand;
				case "microwaveqband":
					return SpecialBandName.MicrowaveQBand;
				case "microwavevband":
					return SpecialBandName.MicrowaveVBand;
				case "microwavewband":
					return SpecialBandName.MicrowaveWBand;
				case "microwavenonspecific":
					return SpecialBandName.MicrowaveNonspecific;
				case "terahertz":
					return SpecialBandName.Terahertz;
				case "thermalinfrared":
					return SpecialBandName.ThermalInfrared;
				case "farinfrarednonspecific":
					return SpecialBandName.FarInfraredNonspecific;
				case "midinfrared2220nm":
					return SpecialBandName.MidInfrared2220nm;
				case "midinfrared1625nm":
					return SpecialBandName.MidInfrared1625nm;
				case "midinfrarednonspecific":
					return SpecialBandName.MidInfraredNonspecific;
				case "nearinfrared700nm":
					return SpecialBandName.NearInfrared700nm;
				case "nearinfrared825nm":
					return SpecialBandName.NearInfrared825nm;
				case "nearinfrared950nm":
					return SpecialBandName.NearInfrared950nm;
				case "nearinfrarednonspecific":
					return SpecialBandName.NearInfraredNonspecific;
				case "red":
					return SpecialBandName.Red;
				case "orange":
					return SpecialBandName.Orange;
				case "yellow":
					return SpecialBandName.Yellow;
				case "green":
					return SpecialBandName.Green;
				case "blue":
					return SpecialBandName.Blue;
				case "violet":
					return SpecialBandName.Violet;
				case "ultravioleta":
					return SpecialBandName.UltravioletA;
				case "ultravioletb":
					return SpecialBandName.UltravioletB;
				case "ultravioletc":
					return SpecialBandName.UltravioletC;
				case "softxray":
					return SpecialBandName.SoftXRay;
				case "hardxray":
					return SpecialBandName.HardXRay;
				case "gammaray":
					return SpecialBandName.GammaRay;
				case "elevation":
					return SpecialBandName.Elevation;
				case "sonar":
					return SpecialBandName.Sonar;
				case "proton":
					return SpecialBandName.Proton;
				case "neutron":
					return SpecialBandName.Neutron;
				case "electron":
					return SpecialBandName.Electron;
				case "neutrino":
					return SpecialBandName.Neutrino;
				case "quark":
					return SpecialBandName.Quark;
				case "userdefined1":
					return SpecialBandName.UserDefined1;
				case "userdefined2":
					return SpecialBandName.UserDefined2;
				case "userdefined3":
					return SpecialBandName.UserDefined3;
				case "userdefined4":
					return SpecialBandName.UserDefined4;
				case "userdefined5":
					return SpecialBandName.UserDefined5;
				case "userdefined6":
					return SpecialBandName.UserDefined6;
				case "userdefined7":
					return SpecialBandName.UserDefined7;
				case "userdefined8":
					return SpecialBandName.UserDefined8;
				case "userdefined9":
					return SpecialBandName.UserDefined9;
				default:
					throw new ArgumentException("The string '" + name + "' could not be converted to a recognized name for a special spectral band.");
			}
		}
	}
}
