using System;
using System.Collections;
using System.Text;
using System.Text.RegularExpressions;

namespace GarvoVo.DaVinci
{
	/// <summary>
	/// One greyscale image made from one or more spectral bands by a band combination method, or
	/// from custom script code that refers to bands and channels as %Type:Name%.
	/// </summary>
	public class GreyscaleChannel : OutputImage, IComparable
	{
		protected const BandCombineMethod _MomentCubeMethods = BandCombineMethod.AverageDeviation
			| BandCombineMethod.StandardDeviation | BandCombineMethod.Variance
			| BandCombineMethod.Skewness | BandCombineMethod.Kurtosis;

		protected SpectralBand[] _SpectralBands;
		protected BandCombineMethod _BandCombineMode;
		protected bool _UseAsLuminanceChannel;
		protected bool _UseAsThreeChannelChannel;
		protected bool _UsesAllSpectralBands;
		protected bool _UseSecondaryImage;
		protected GreyscaleChannel[] _ReferencedChannels;
		protected string _CustomBandCombinationScriptCode;
		protected string _CustomDescription;
		protected int _FileCountWillBeWritten;
		protected int _FileCountWillBeSkipped;

		public GreyscaleChannel(ImageCube parentCube) : base(parentCube)
		{
			_SpectralBands = new SpectralBand[0];
			_BandCombineMode = BandCombineMethod.Average;
			_UseAsLuminanceChannel = false;
			_UseAsThreeChannelChannel = true;
			_ReferencedChannels = new GreyscaleChannel[0];
			_CustomBandCombinationScriptCode = "";
			_CustomDescription = "";
		}

		/// <summary>
		/// A channel of bandCount bands, which are set through SpectralBands.
		/// </summary>
		public GreyscaleChannel(ImageCube parentCube, int bandCount, BandCombineMethod bandCombineMode) : this(parentCube)
		{
			_SpectralBands = new SpectralBand[bandCount];
			_BandCombineMode = bandCombineMode;
		}

		public GreyscaleChannel(ImageCube parentCube, SpectralBand[] bands, BandCombineMethod bandCombineMode) : this(parentCube)
		{
			_BandCombineMode = bandCombineMode;
			SpectralBands = bands;
		}

		#region properties

		public SpectralBand[] SpectralBands
		{
			get { return _SpectralBands; }
			set
			{
				_SpectralBands = value;
				GenerateName();
			}
		}

		public BandCombineMethod BandCombineMode
		{
			get { return _BandCombineMode; }
			set
			{
				_BandCombineMode = value;
				GenerateName();
			}
		}

		public bool UseAsLuminanceChannel
		{
			get { return _UseAsLuminanceChannel; }
			set { _UseAsLuminanceChannel = value; }
		}

		/// <summary>
		/// False when the channel is set not to be used, or when any of its bands may not be
		/// used in three-channel images.
		/// </summary>
		public bool UseAsThreeChannelChannel
		{
			get
			{
				foreach (SpectralBand band in _SpectralBands)
				{
					if (band != null && !band.UseAsThreeChannelChannel)
					{
						return false;
					}
				}
				return _UseAsThreeChannelChannel;
			}
			set { _UseAsThreeChannelChannel = value; }
		}

		public bool UsesAllSpectralBands
		{
			get { return _UsesAllSpectralBands; }
			set { _UsesAllSpectralBands = value; }
		}

		/// <summary>
		/// When set, reading a single-band channel reads the band's secondary source image.
		/// </summary>
		public bool UseSecondaryImage
		{
			get { return _UseSecondaryImage; }
			set { _UseSecondaryImage = value; }
		}

		public GreyscaleChannel[] ReferencedChannels
		{
			get { return _ReferencedChannels; }
		}

		public string CustomBandCombinationScriptCode
		{
			get { return _CustomBandCombinationScriptCode; }
			set { _CustomBandCombinationScriptCode = value; }
		}

		public string CustomDescription
		{
			get { return _CustomDescription; }
			set { _CustomDescription = value; }
		}

		public int FileCountWillBeWritten
		{
			get { return _FileCountWillBeWritten; }
		}

		public int FileCountWillBeSkipped
		{
			get { return _FileCountWillBeSkipped; }
		}

		public bool IsCustomCode
		{
			get { return _BandCombineMode == BandCombineMethod.Custom && _CustomBandCombinationScriptCode != ""; }
		}

		public bool IsSingleSpectralBand
		{
			get { return _SpectralBands.Length == 1 && _ReferencedChannels.Length == 0 && !IsCustomCode; }
		}

		public bool HasSecondarySourceImage
		{
			get { return IsSingleSpectralBand && _SpectralBands[0].HasSecondaryImage; }
		}

		#endregion

		#region names and comparison

		public static BandCombineMethod GetBandCombineMethodFromString(string methodName)
		{
			foreach (string name in Enum.GetNames(typeof(BandCombineMethod)))
			{
				if (name.ToLower() == methodName.Trim().ToLower() && name != "None")
				{
					return (BandCombineMethod)Enum.Parse(typeof(BandCombineMethod), name);
				}
			}
			throw new ArgumentException("The string '" + methodName + "' could not be converted to a recognized band combination method.");
		}

		public static string GetBandCombineModeNameSuffix(BandCombineMethod mode)
		{
			return "-" + mode.ToString();
		}

		/// <summary>
		/// A single band gives its own name; several give their names joined by '+' and the
		/// combination method, as in "Red+Green-Average".
		/// </summary>
		protected override void _GenerateName()
		{
			if (_SpectralBands.Length == 0 || Array.IndexOf(_SpectralBands, null) >= 0)
			{
				return;
			}
			StringBuilder name = new StringBuilder(_NamePrefix);
			for (int i = 0; i < _SpectralBands.Length; i++)
			{
				if (i > 0)
				{
					name.Append("+");
				}
				name.Append(WrapNameComponentIfComplex(_SpectralBands[i].BandName));
			}
			if (!IsSingleSpectralBand)
			{
				name.Append(GetBandCombineModeNameSuffix(_BandCombineMode));
			}
			name.Append(_NameSuffix);
			_ImageName = name.ToString();
		}

		public void AddReferencedChannel(GreyscaleChannel channel)
		{
			Array.Resize(ref _ReferencedChannels, _ReferencedChannels.Length + 1);
			_ReferencedChannels[_ReferencedChannels.Length - 1] = channel;
			ArrayList bands = new ArrayList(_SpectralBands);
			bands.AddRange(channel.SpectralBands);
			SpectralBands = (SpectralBand[])bands.ToArray(typeof(SpectralBand));
		}

		public int GetMinimumBandNumber()
		{
			int minimum = int.MaxValue;
			foreach (SpectralBand band in _SpectralBands)
			{
				minimum = Math.Min(minimum, band.BandNumber);
			}
			return minimum;
		}

		public int GetMaximumBandNumber()
		{
			int maximum = int.MinValue;
			foreach (SpectralBand band in _SpectralBands)
			{
				maximum = Math.Max(maximum, band.BandNumber);
			}
			return maximum;
		}

		/// <summary>
		/// True when a band of this channel and a band of the other are mutually exclusive, as
		/// either band's list says.
		/// </summary>
		public bool HasMutuallyExclusiveBands(GreyscaleChannel channel)
		{
			foreach (SpectralBand band in _SpectralBands)
			{
				foreach (SpectralBand otherBand in channel.SpectralBands)
				{
					if (band.IsMutuallyExclusiveWithBand(otherBand.BandName) || otherBand.IsMutuallyExclusiveWithBand(band.BandName))
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// A luminance channel that is a single band must be of a band allowed as luma.
		/// </summary>
		public bool UseAsLumaBand()
		{
			return _UseAsLuminanceChannel && (!IsSingleSpectralBand || _SpectralBands[0].UseAsLumaChannel);
		}

		/// <summary>
		/// Channels sort by their lowest band number, then by band count, then by name.
		/// </summary>
		public int CompareTo(object obj)
		{
			GreyscaleChannel other = (GreyscaleChannel)obj;
			int result = GetMinimumBandNumber().CompareTo(other.GetMinimumBandNumber());
			if (result == 0)
			{
				result = _SpectralBands.Length.CompareTo(other.SpectralBands.Length);
			}
			if (result == 0)
			{
				result = string.CompareOrdinal(ImageName, other.ImageName);
			}
			return result;
		}

		#endregion

		#region prerequisites and references

		/// <summary>
		/// True when every band has a file or, for custom script code, every reference can be
		/// found in the cube. The bands of the references become the channel's bands.
		/// </summary>
		public bool PrerequisitesExist()
		{
			if (!IsCustomCode)
			{
				if (_SpectralBands.Length == 0)
				{
					return false;
				}
				foreach (SpectralBand band in _SpectralBands)
				{
					if (band == null || !(band.HasPrimaryImage || band.HasSecondaryImage))
					{
						return false;
					}
				}
				return true;
			}
			ArrayList bands = new ArrayList();
			try
			{
				foreach (CustomChannelReference reference in GetCustomReferences())
				{
					if (reference.ReferenceType == CustomChannelReferenceType.ChannelByName)
					{
						bands.AddRange(FindChannel(reference.ReferenceName).SpectralBands);
					}
					else
					{
						bands.Add(ParentCube.GetSpectralBand(reference.GetChannelName(ParentCube)));
					}
				}
			}
			catch (Exception)
			{
				return false;
			}
			SpectralBands = (SpectralBand[])bands.ToArray(typeof(SpectralBand));
			return true;
		}

		/// <summary>
		/// The distinct %Type:Name% references of the custom script code.
		/// </summary>
		protected CustomChannelReference[] GetCustomReferences()
		{
			ArrayList references = new ArrayList();
			ArrayList texts = new ArrayList();
			foreach (Match match in Regex.Matches(_CustomBandCombinationScriptCode, "%[^%:]+:[^%]+%"))
			{
				if (!texts.Contains(match.Value))
				{
					CustomChannelReference reference = new CustomChannelReference();
					reference.SetPropertiesFromReferenceString(match.Value);
					references.Add(reference);
					texts.Add(match.Value);
				}
			}
			return (CustomChannelReference[])references.ToArray(typeof(CustomChannelReference));
		}

		/// <summary>
		/// Finds a channel by name among the referenced channels, then among the cube's sets.
		/// </summary>
		protected GreyscaleChannel FindChannel(string channelName)
		{
			foreach (GreyscaleChannel channel in _ReferencedChannels)
			{
				if (channel.ImageName == channelName)
				{
					return channel;
				}
			}
			foreach (GreyscaleChannelSet set in ParentCube.GreyscaleChannelSets)
			{
				foreach (GreyscaleChannel channel in set.Channels)
				{
					if (channel.ImageName == channelName)
					{
						return channel;
					}
				}
			}
			throw new ArgumentException("Could not find a channel named '" + channelName + "' in the image cube.");
		}

		#endregion

		#region script code

		/// <summary>
		/// True when any of the methods is computed from the moment cube.
		/// </summary>
		public static bool RequiresMomentCubeCreation(BandCombineMethod methods)
		{
			return (methods & _MomentCubeMethods) != BandCombineMethod.None;
		}

		protected static string GetBandObjectName(SpectralBand band)
		{
			return "band_" + Regex.Replace(band.BandName, "[^0-9A-Za-z]", "_");
		}

		/// <summary>
		/// Reads a band's file, with the band's and then this channel's input transformations.
		/// </summary>
		protected string GetBandReadScriptCode(SpectralBand band, string scriptObjectName)
		{
			SpectralBandData data = band.GetPrimaryImageData();
			string expression = _InputTransformations.WrapScriptObjectInTransformationCode(
				band.InputTransformations.WrapScriptObjectInTransformationCode(GetReadExpression(data.Plane, data.FileName)));
			return scriptObjectName + " = " + expression + Environment.NewLine;
		}

		/// <summary>
		/// Reads every band and stacks them along z, in band order, into the named cube.
		/// </summary>
		public string GetBandCubeScriptCode(string baseCubeName)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < _SpectralBands.Length; i++)
			{
				string bandObjectName = GetBandObjectName(_SpectralBands[i]);
				sb.Append(GetBandReadScriptCode(_SpectralBands[i], bandObjectName));
				if (i == 0)
				{
					sb.Append(baseCubeName + " = " + bandObjectName + Environment.NewLine);
				}
				else
				{
					sb.Append(baseCubeName + " = cat(" + baseCubeName + ", " + bandObjectName + ", axis = z)" + Environment.NewLine);
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Computes the statistics of the cube along z. Its planes are, in order, the minimum,
		/// maximum, average, average deviation, standard deviation, variance, skewness and
		/// kurtosis; a window larger than 1 applies to the standard deviation.
		/// </summary>
		public string GetMomentCubeScriptCode(string momentCubeName, string baseCubeName, BandCombineMethod methods, int windowSize, TransformationProfileCollection inputTransformations, TransformationProfileCollection outputTransformations)
		{
			string window = "";
			if (windowSize > 1 && (methods & BandCombineMethod.StandardDeviation) != BandCombineMethod.None)
			{
				window = ", window = " + windowSize.ToString();
			}
			return momentCubeName + " = " + outputTransformations.WrapScriptObjectInTransformationCode(
				"moment(" + inputTransformations.WrapScriptObjectInTransformationCode(baseCubeName) + ", axis = z" + window + ")")
				+ Environment.NewLine;
		}

		/// <summary>
		/// The expression that computes this channel's method from the band cube, whose planes
		/// are the bands in order, and from the moment cube.
		/// </summary>
		protected string GetCombinationExpression(string cube, string momentCube)
		{
			string average = "avg(" + cube + ", axis = z)";
			string median = "median(" + cube + ", axis = z)";
			switch (_BandCombineMode)
			{
				case BandCombineMethod.Minimum: return "min(" + cube + ", axis = z)";
				case BandCombineMethod.Maximum: return "max(" + cube + ", axis = z)";
				case BandCombineMethod.Average: return average;
				case BandCombineMethod.Median: return median;
				case BandCombineMethod.Range: return "(max(" + cube + ", axis = z) - min(" + cube + ", axis = z))";
				case BandCombineMethod.AverageDeviation: return momentCube + "[,,4]";
				case BandCombineMethod.StandardDeviation: return momentCube + "[,,5]";
				case BandCombineMethod.Variance: return momentCube + "[,,6]";
				case BandCombineMethod.Skewness: return momentCube + "[,,7]";
				case BandCombineMethod.Kurtosis: return momentCube + "[,,8]";
				case BandCombineMethod.FarthestFromAverageMin: return GetDistanceSelection(cube, average, "max", "min");
				case BandCombineMethod.FarthestFromAverageMax: return GetDistanceSelection(cube, average, "max", "max");
				case BandCombineMethod.FarthestFromMedianMin: return GetDistanceSelection(cube, median, "max", "min");
				case BandCombineMethod.FarthestFromMedianMax: return GetDistanceSelection(cube, median, "max", "max");
				case BandCombineMethod.ClosestToAverageMin: return GetDistanceSelection(cube, average, "min", "min");
				case BandCombineMethod.ClosestToAverageMax: return GetDistanceSelection(cube, average, "min", "max");
				case BandCombineMethod.Ratio: return "(" + cube + "[,,1] / " + cube + "[,,2])";
				case BandCombineMethod.Difference: return "(" + cube + "[,,1] - " + cube + "[,,2])";
				case BandCombineMethod.NormalizedDifference: return "ndi(" + cube + "[,,1], " + cube + "[,,2])";
				case BandCombineMethod.NormalizedDifferenceCenteredOnZeroPointFive: return "((ndi(" + cube + "[,,1], " + cube + "[,,2]) + 1) / 2)";
				case BandCombineMethod.Luminance: return "(0.299 * " + cube + "[,,1] + 0.587 * " + cube + "[,,2] + 0.114 * " + cube + "[,,3])";
			}
			throw new ArgumentException("The band combination method of the channel '" + ImageName + "' ('" + _BandCombineMode.ToString() + "') has no script code.");
		}

		/// <summary>
		/// Per pixel, the band values whose distance from the reference is the largest (or
		/// smallest) of all bands, and of those the largest (or smallest) value.
		/// </summary>
		protected static string GetDistanceSelection(string cube, string reference, string distanceFunction, string valueFunction)
		{
			string distance = "abs(" + cube + " - " + reference + ")";
			string selected = "(" + distance + " == " + distanceFunction + "(" + distance + ", axis = z))";
			string excluded = valueFunction == "max" ? " - " : " + ";
			return valueFunction + "(" + cube + " * " + selected + excluded + "(1 - " + selected + ") * 3.4e38, axis = z)";
		}

		/// <summary>
		/// Reads every reference of the custom script code into its object, then assigns the
		/// code, with each reference replaced by its object, to the target.
		/// </summary>
		protected string GetCustomCombinationScriptCode(string scriptTargetObjectName)
		{
			StringBuilder sb = new StringBuilder();
			string code = _CustomBandCombinationScriptCode.Trim();
			foreach (CustomChannelReference reference in GetCustomReferences())
			{
				if (reference.ReferenceType == CustomChannelReferenceType.ChannelByName)
				{
					sb.Append(FindChannel(reference.ReferenceName).GetChannelFileReadScriptCode("", reference.ScriptObjectName));
				}
				else
				{
					sb.Append(GetBandReadScriptCode(ParentCube.GetSpectralBand(reference.GetChannelName(ParentCube)), reference.ScriptObjectName));
				}
				code = code.Replace(reference.ScriptTextToReplace, reference.ScriptObjectName);
			}
			if (code.StartsWith("="))
			{
				code = code.Substring(1).Trim();
			}
			sb.Append(scriptTargetObjectName + " = " + code + Environment.NewLine);
			return sb.ToString();
		}

		/// <summary>
		/// Counts the files to write and to skip. Returns the information comment when there is
		/// nothing to write, otherwise the channel's header comments.
		/// </summary>
		protected string GetCreationHeader(bool regenerateExistingFiles, out bool nothingToWrite)
		{
			string filePath = GetFilePathWithoutExtension();
			_FileCountWillBeWritten = 0;
			foreach (ImageFormat format in _OutputFormats)
			{
				if (regenerateExistingFiles || !System.IO.File.Exists(filePath + GetFileExtension(format)))
				{
					_FileCountWillBeWritten++;
				}
			}
			_FileCountWillBeSkipped = _OutputFormats.Length - _FileCountWillBeWritten;
			nothingToWrite = _FileCountWillBeWritten == 0;
			if (nothingToWrite)
			{
				return "# Information: all file-type variations of the greyscale channel '" + _ImageName
					+ "' already appear to exist. The option to regenerate existing files is not enabled, so the script will not overwrite them."
					+ Environment.NewLine;
			}
			_WillBeCreatedByScript = true;
			StringBuilder sb = new StringBuilder("# Create the '" + _ImageName + "' greyscale channel");
			if (_CustomDescription != "")
			{
				sb.Append(" (" + _CustomDescription + ")");
			}
			sb.Append(Environment.NewLine);
			if (regenerateExistingFiles && AnyOutputFilesExist(filePath, _OutputFormats))
			{
				sb.Append("# Warning: one or more variations of the target file already exist, but will be overwritten as the option to regenerate existing files is enabled.");
				sb.Append(Environment.NewLine);
				_WillOverwriteExistingData = true;
			}
			return sb.ToString();
		}

		/// <summary>
		/// Applies the output transformations to the target, writes it and frees it.
		/// </summary>
		protected string GetTransformAndWriteScriptCode(string scriptTargetObjectName, TransformationProfileCollection outputTransformations, bool regenerateExistingFiles)
		{
			StringBuilder sb = new StringBuilder();
			string transformed = outputTransformations.WrapScriptObjectInTransformationCode(
				_OutputTransformations.WrapScriptObjectInTransformationCode(scriptTargetObjectName));
			if (transformed != scriptTargetObjectName)
			{
				sb.Append(scriptTargetObjectName + " = " + transformed + Environment.NewLine);
			}
			sb.Append(GetImageFileWriteCode(scriptTargetObjectName, _OutputFormats, GetFilePathWithoutExtension(), regenerateExistingFiles));
			sb.Append(GetDeallocationScriptCode(scriptTargetObjectName));
			return sb.ToString();
		}

		/// <summary>
		/// The complete code that creates this channel on its own.
		/// </summary>
		public override string GetCreationScriptCode(string scriptTargetObjectName, bool regenerateExistingFiles)
		{
			bool nothingToWrite;
			StringBuilder sb = new StringBuilder(GetCreationHeader(regenerateExistingFiles, out nothingToWrite));
			if (nothingToWrite)
			{
				return sb.ToString();
			}
			if (IsCustomCode)
			{
				sb.Append(GetCustomCombinationScriptCode(scriptTargetObjectName));
			}
			else if (IsSingleSpectralBand)
			{
				sb.Append(GetBandReadScriptCode(_SpectralBands[0], scriptTargetObjectName));
			}
			else
			{
				string cubeName = scriptTargetObjectName + "_cube";
				string momentCubeName = scriptTargetObjectName + "_moments";
				sb.Append(GetBandCubeScriptCode(cubeName));
				if (RequiresMomentCubeCreation(_BandCombineMode))
				{
					sb.Append(GetMomentCubeScriptCode(momentCubeName, cubeName, _BandCombineMode, 1, new TransformationProfileCollection(), new TransformationProfileCollection()));
				}
				sb.Append(scriptTargetObjectName + " = " + GetCombinationExpression(cubeName, momentCubeName) + Environment.NewLine);
				sb.Append(GetDeallocationScriptCode(cubeName));
				if (RequiresMomentCubeCreation(_BandCombineMode))
				{
					sb.Append(GetDeallocationScriptCode(momentCubeName));
				}
			}
			sb.Append(GetTransformAndWriteScriptCode(scriptTargetObjectName, new TransformationProfileCollection(), regenerateExistingFiles));
			return ExecuteGlobalScriptPostProcessing(ParentCube, sb.ToString());
		}

		/// <summary>
		/// The code that creates this channel as one of a set that shares a band cube and a moment
		/// cube. The cubes are created here only when asked; the set's input transformations
		/// apply to the band cube and its output transformations follow the channel's own.
		/// </summary>
		public string GetMultiFileCreationScriptCode(string scriptTargetObjectName, bool regenerateExistingFiles,
			bool createBaseCube, string baseCubeName, BandCombineMethod bandCombineMethods, bool createMomentCube,
			string momentCubeName, int momentCubeWindowSize,
			TransformationProfileCollection inputTransformations, TransformationProfileCollection outputTransformations)
		{
			bool nothingToWrite;
			StringBuilder sb = new StringBuilder(GetCreationHeader(regenerateExistingFiles, out nothingToWrite));
			if (nothingToWrite)
			{
				return sb.ToString();
			}
			if (createBaseCube)
			{
				sb.Append(GetBandCubeScriptCode(baseCubeName));
			}
			if (createMomentCube && RequiresMomentCubeCreation(bandCombineMethods))
			{
				sb.Append(GetMomentCubeScriptCode(momentCubeName, baseCubeName, bandCombineMethods, momentCubeWindowSize, inputTransformations, new TransformationProfileCollection()));
			}
			sb.Append(scriptTargetObjectName + " = " + GetCombinationExpression(
				inputTransformations.WrapScriptObjectInTransformationCode(baseCubeName), momentCubeName) + Environment.NewLine);
			sb.Append(GetTransformAndWriteScriptCode(scriptTargetObjectName, outputTransformations, regenerateExistingFiles));
			return ExecuteGlobalScriptPostProcessing(ParentCube, sb.ToString());
		}

		/// <summary>
		/// Frees the objects that hold the bands, or the references of custom script code.
		/// </summary>
		public string GetBandObjectDeallocationCode()
		{
			StringBuilder sb = new StringBuilder();
			if (IsCustomCode)
			{
				foreach (CustomChannelReference reference in GetCustomReferences())
				{
					sb.Append(GetDeallocationScriptCode(reference.ScriptObjectName));
				}
			}
			else
			{
				foreach (SpectralBand band in _SpectralBands)
				{
					sb.Append(GetDeallocationScriptCode(GetBandObjectName(band)));
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Reads the channel's file; a single band read as its secondary image reads the band's
		/// secondary source file instead.
		/// </summary>
		public override string GetReadScriptCode(string scriptObjectName)
		{
			if (_UseSecondaryImage && HasSecondarySourceImage)
			{
				SpectralBandData data = _SpectralBands[0].GetSecondaryImageData();
				return _GetReadScriptCode(data.Plane, scriptObjectName, data.FileName);
			}
			return base.GetReadScriptCode(scriptObjectName);
		}

		/// <summary>
		/// Reads the channel's own output file, or one plane of it.
		/// </summary>
		public string GetChannelFileReadScriptCode(string plane, string scriptObjectName)
		{
			return _GetReadScriptCode(plane, scriptObjectName, GetFilePathWithPrimaryExtension());
		}

		#endregion
	}
}
