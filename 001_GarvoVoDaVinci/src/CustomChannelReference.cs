using System;
using System.Text;
using System.Text.RegularExpressions;

namespace GarvoVo.DaVinci
{
	/// <summary>
	/// A placeholder in a script, written as "%type:name%", that stands for a band, a channel or a
	/// special band of an image cube.
	/// </summary>
	public class CustomChannelReference
	{
		protected const string _DefaultName = "_invalid_reference_name_";

		protected CustomChannelReferenceType _ReferenceType;
		protected string _ReferenceName;
		protected string _ScriptTextToReplace;
		protected string _ScriptObjectName;

		public CustomChannelReferenceType ReferenceType
		{
			get { return _ReferenceType; }
			set
			{
				_ReferenceType = value;
				// The script object name is derived from type and name, so it is rebuilt whenever
				// either one changes.
				GenerateScriptObjectName();
			}
		}
		public string ReferenceName
		{
			get { return _ReferenceName; }
			set
			{
				_ReferenceName = value;
				// Same regeneration as for ReferenceType; both setters are needed to keep
				// ScriptObjectName current.
				GenerateScriptObjectName();
			}
		}
		public string ScriptTextToReplace
		{
			get { return _ScriptTextToReplace; }
			set { _ScriptTextToReplace = value; }
		}
		public string ScriptObjectName
		{
			get { return _ScriptObjectName; }
		}

		public CustomChannelReference()
		{
			_ReferenceType = CustomChannelReferenceType.None;
			_ReferenceName = _DefaultName;
			_ScriptTextToReplace = "";
			_ScriptObjectName = _DefaultName;
		}

		/// <summary>
		/// Generates a legal script object name from the current reference type and reference name.
		/// </summary>
		protected void GenerateScriptObjectName()
		{
			StringBuilder nameBuilder = new StringBuilder();

			// Type None adds no prefix, so the name is just the cleaned reference name.
			switch (ReferenceType)
			{
				case CustomChannelReferenceType.BandByName:
					nameBuilder.Append("bbn_");
					break;
				case CustomChannelReferenceType.ChannelByName:
					nameBuilder.Append("cbn_");
					break;
				case CustomChannelReferenceType.SpecialBand:
					nameBuilder.Append("spc_");
					break;
			}

			// Strips every character outside ASCII letters and digits. For example, BandByName
			// with "Near-IR 1" gives "bbn_NearIR1". Two names that differ only in such characters
			// map to the same object name.
			Regex pattern = new Regex("[^0-9A-Za-z]");
			string cleanReferenceName = pattern.Replace(ReferenceName, "");

			nameBuilder.Append(cleanReferenceName);

			_ScriptObjectName = nameBuilder.ToString();
		}

		/// <summary>
		/// Sets the ReferenceType and ReferenceName properties based upon the specified reference string.
		/// </summary>
		/// <param name="refString">A reference string</param>
		public void SetPropertiesFromReferenceString(string refString)
		{
			try
			{
				// Removes every percent sign, not just the delimiters, before splitting. For
				// example, "%BandByName:Red%" splits into "BandByName" and "Red".
				string refString2 = refString.Trim().Replace("%", "");

				// Empty entries are removed, so "::x" still yields one part. A missing name then
				// fails at index 1 and ends up in the catch below. Parts after the second are
				// ignored.
				string[] splitRef = refString2.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);

				ReferenceType = CustomChannelReferenceTypeFromString(splitRef[0]);
				ReferenceName = splitRef[1];
				// Keeps the untrimmed original so the exact text can be found and replaced in the
				// script.
				ScriptTextToReplace = refString;
			}
			catch (Exception)
			{
				// On any failure, type and name are reset to their defaults before rethrowing.
				// ScriptTextToReplace keeps its previous value.
				ReferenceType = CustomChannelReferenceType.None;
				ReferenceName = _DefaultName;

				throw new ArgumentException("The reference string '" + refString + "' could not be parsed.");
			}
		}

		/// <summary>
		/// Converts a string into a CustomChannelReferenceType.
		/// </summary>
		/// <param name="refType">A string that represents the reference type</param>
		/// <returns>A CustomChannelReferenceType that corresponds to the specified string</returns>
		public static CustomChannelReferenceType CustomChannelReferenceTypeFromString(string refType)
		{
			string typeString = refType.Trim().ToLower();

			// Matching ignores case and surrounding whitespace. Only the three listed types are
			// accepted; None cannot be parsed from a string.
			switch (typeString)
			{
				case "bandbyname":
					return CustomChannelReferenceType.BandByName;
				case "channelbyname":
					return CustomChannelReferenceType.ChannelByName;
				case "specialband":
					return CustomChannelReferenceType.SpecialBand;
			}

			throw new ArgumentException("Could not convert the string '" + refType + "' to a recognized custom channel reference type.");
		}

		/// <summary>
		/// Given an image cube, gets the string representation of the channel referenced by this
		/// instance. The channel identifier is returned in a format that is recognized by the DaVinci script interpreter.
		/// </summary>
		/// <param name="cube">An image cube that contains the channel referenced by this instance</param>
		/// <returns>A string reference to the identified channel that can be included in a DaVinci script</returns>
		public string GetChannelName(ImageCube cube)
		{
			switch (ReferenceType)
			{
				case CustomChannelReferenceType.BandByName:
					if (cube.ContainsBand(ReferenceName))
					{
						return cube.GetSpectralBand(ReferenceName).BandName;
					}
					else
					{
						throw new ArgumentException("Could not find a spectral band named '" + ReferenceName + "' in the image cube.");
					}
				case CustomChannelReferenceType.ChannelByName:
					if (cube.ContainsGreyscaleChannel(ReferenceName))
					{
						return cube.GetGreyscaleChannel(ReferenceName).ImageName;
					}
					else
					{
						throw new ArgumentException("Could not find a channel named '" + ReferenceName + "' in the image cube.");
					}
				case CustomChannelReferenceType.SpecialBand:
					// An unknown special band name throws from here, before the cube lookup.
					SpecialBandName sbName = SpectralBand.SpecialBandNameFromString(ReferenceName);

					if (cube.InputConfig.ContainsSpecialSpectralBand(sbName))
					{
						return cube.InputConfig.GetSpecialSpectralBand(sbName).BandName;
					}
					// A recognized special band that the cube's input configuration lacks falls
					// through to the generic exception below.
					break;
			}

			throw new ArgumentException("Unable to convert the reference to '" + ReferenceName + "' into an object that exists in the image cube.");
		}
	}
}
