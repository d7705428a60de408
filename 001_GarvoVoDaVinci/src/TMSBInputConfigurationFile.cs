/*
 * Reads the spectral band definitions and the red, green and blue band names from an XML
 * configuration file into a TMSBInputConfiguration. The reader walks the nodes with a three-state
 * machine. Each band's values build up in local workspace objects and are committed to InputConfig
 * only when the band's closing tag is reached. The constructor reads the file at once, so any
 * transformation profiles the file names must already be in the collection passed to it.
 */
using System;
using System.IO;
using System.Xml;
using GarvoVo.Utility;

namespace GarvoVo.DaVinci
{
	/// <summary>
	/// Reads an input configuration file into InputConfig, resolving input transformation
	/// profile names against the collection given at construction.
	/// </summary>
	public class TMSBInputConfigurationFile : TMSBConfigurationFile
	{
		/// <summary>
		/// Normal is outside SpectralBands, SpectralBandsMain is inside it but between bands, and
		/// SpectralBand is inside one band. A start tag of SpectralBands or SpectralBand moves one
		/// level in, and the matching end tag moves back out.
		/// </summary>
		protected enum ConfigProcessingState
		{
			Normal,
			SpectralBandsMain,
			SpectralBand
		}

		protected TMSBInputConfiguration _InputConfig;
		public TMSBInputConfiguration InputConfig
		{
			get { return _InputConfig; }
			set { _InputConfig = value; }
		}

		protected TransformationProfileCollection _TransformationProfiles;

		/// <summary>
		/// With an empty collection, every InputTransformation name in the file is looked up in a
		/// collection that has no profiles.
		/// </summary>
		public TMSBInputConfigurationFile(string configFileName)
			: this(configFileName, new TransformationProfileCollection()) { }

		public TMSBInputConfigurationFile(string configFileName, TransformationProfileCollection transformationProfiles)
		{
			_InputConfig = new TMSBInputConfiguration();
			_TransformationProfiles = transformationProfiles;
			ReadData(configFileName);
		}

		/// <summary>
		/// The same flat state machine as the other readers: text is routed by the name of the
		/// most recent tag, and a band is added when its closing tag is reached.
		/// </summary>
		protected override void ReadTypeSpecificData(Stream sourceStream)
		{
			XmlTextReader configFileXml = new XmlTextReader(sourceStream);
			// A null resolver keeps the reader from fetching external DTDs or entities that the
			// file refers to.
			configFileXml.XmlResolver = null;

			string currentElementID = "";
			ConfigProcessingState state = ConfigProcessingState.Normal;

			// Workspace for the band being read
			SpectralBand newBand = new SpectralBand();
			SpectralBandData primaryData = new SpectralBandData();
			SpectralBandData secondaryData = new SpectralBandData();
			TransformationProfileCollection bandInputTransformations = new TransformationProfileCollection();

			while (configFileXml.Read())
			{
				switch (configFileXml.NodeType)
				{
					case XmlNodeType.Element:
						currentElementID = configFileXml.Name;
						switch (state)
						{
							case ConfigProcessingState.Normal:
								if (currentElementID == "SpectralBands")
								{
									state = ConfigProcessingState.SpectralBandsMain;
								}
								break;

							case ConfigProcessingState.SpectralBandsMain:
								if (currentElementID == "SpectralBand")
								{
									// Each band gets fresh workspace objects, so one band's files,
									// categories or transformations never carry into the next.
									newBand = new SpectralBand();
									primaryData = new SpectralBandData();
									secondaryData = new SpectralBandData();
									bandInputTransformations = new TransformationProfileCollection();
									state = ConfigProcessingState.SpectralBand;
								}
								break;
						}
						break;

					case XmlNodeType.EndElement:
						// The name is set on end tags too, so text that follows a closing tag is
						// routed by that tag's name rather than by the enclosing element.
						currentElementID = configFileXml.Name;
						switch (state)
						{
							case ConfigProcessingState.SpectralBandsMain:
								if (currentElementID == "SpectralBands")
								{
									state = ConfigProcessingState.Normal;
								}
								break;

							case ConfigProcessingState.SpectralBand:
								if (currentElementID == "SpectralBand")
								{
									newBand.SetPrimaryImageData(primaryData);
									newBand.SetSecondaryImageData(secondaryData);
									newBand.InputTransformations = bandInputTransformations;
									// AddSpectralBand throws ArgumentException when a band with
									// the same name was already added, so a repeated Name value
									// stops the read.
									_InputConfig.AddSpectralBand(newBand);
									state = ConfigProcessingState.SpectralBandsMain;
								}
								break;
						}
						break;

					case XmlNodeType.Text:
						string sTemp = configFileXml.Value.Trim();
						switch (state)
						{
							// The colour band names are read only at the top level; text in the
							// SpectralBandsMain state, between bands, is ignored.
							case ConfigProcessingState.Normal:
								switch (currentElementID)
								{
									case "RedBandName":
										_InputConfig.RedBandName = sTemp;
										break;
									case "GreenBandName":
										_InputConfig.GreenBandName = sTemp;
										break;
									case "BlueBandName":
										_InputConfig.BlueBandName = sTemp;
										break;
								}
								break;

							case ConfigProcessingState.SpectralBand:
								switch (currentElementID)
								{
									case "Number":
										newBand.BandNumber = FormatConverter.StringToInt(sTemp);
										break;
									case "Name":
										newBand.BandName = sTemp;
										break;
									case "PrimaryFile":
										primaryData.FileName = sTemp;
										break;
									case "PrimaryPlane":
										primaryData.Plane = sTemp;
										break;
									case "SecondaryFile":
										secondaryData.FileName = sTemp;
										break;
									case "SecondaryPlane":
										secondaryData.Plane = sTemp;
										break;
									// Category and MutuallyExclusiveBand may repeat within a band,
									// and each occurrence adds to it. Fields such as Name or
									// PrimaryFile keep the last value read.
									case "Category":
										newBand.AddToBandCategory(SpectralBand.BandCategoryFromString(sTemp));
										break;
									case "SpecialName":
										newBand.SpecialBandNames = SpectralBand.SpecialBandNameFromString(sTemp);
										break;
									case "UseAsLumaChannel":
										newBand.UseAsLumaChannel = StringToBool(sTemp);
										break;
									case "UseAsThreeChannelChannel":
										newBand.UseAsThreeChannelChannel = StringToBool(sTemp);
										break;
									case "MutuallyExclusiveBand":
										newBand.AddMutuallyExclusiveBand(sTemp);
										break;
									case "InputTransformation":
										// The description is built from BandName as read so far,
										// so Name must come before InputTransformation in the band
										// for the text to name that band.
										TransformationProfileCollection.AddTransformationProfileIfItExists(
											ref this._TransformationProfiles,
											ref bandInputTransformations,
											sTemp, "The input transformation list for the spectral band '" + newBand.BandName + "'");
										break;
								}
								break;
						}
						break;
				}
			}
		}
	}
}
