/*
 * Reads the output formats, the RGB renaming flag and the output directory name from an XML file
 * into a TMSBOutputConfiguration. The constructor reads the file at once, and the object starts
 * with its defaults, so any element the file lacks keeps its default value.
 */
using System;
using System.IO;
using System.Xml;

namespace GarvoVo.DaVinci
{
	/// <summary>
	/// Reads an output configuration file into OutputConfig.
	/// </summary>
	public class TMSBOutputConfigurationFile : TMSBConfigurationFile
	{
		protected TMSBOutputConfiguration _OutputConfig;
		public TMSBOutputConfiguration OutputConfig
		{
			get { return _OutputConfig; }
			set { _OutputConfig = value; }
		}

		public TMSBOutputConfigurationFile(string configFileName)
		{
			_OutputConfig = new TMSBOutputConfiguration();
			ReadData(configFileName);
		}

		/// <summary>
		/// Text is matched to the most recent element name. The OutputFormat entries replace the
		/// default list; each is TIFF, PNG or JPEG in any case.
		/// </summary>
		protected override void ReadTypeSpecificData(Stream sourceStream)
		{
			XmlTextReader reader = new XmlTextReader(sourceStream);
			// A null resolver keeps the reader from fetching external DTDs or entities that the
			// file refers to.
			reader.XmlResolver = null;

			string nodeName = "";
			// This is set by the first valid OutputFormat, so that entry clears the default {PNG}
			// list and later entries append. TIFF followed by JPEG gives {TIFF, JPEG}, a file
			// without OutputFormat keeps {PNG}, and duplicate entries are kept.
			bool formatsRead = false;

			while (reader.Read())
			{
				switch (reader.NodeType)
				{
					case XmlNodeType.Element:
					case XmlNodeType.EndElement:
						nodeName = reader.Name;
						break;
					case XmlNodeType.Text:
						string nodeValue = reader.Value.Trim();
						switch (nodeName)
						{
							case "OutputFormat":
								ImageFormat format;
								// IsDefined is needed because TryParse also accepts numeric text,
								// which can parse to a value with no matching ImageFormat member.
								if (!Enum.TryParse(nodeValue, true, out format) || !Enum.IsDefined(typeof(ImageFormat), format))
								{
									throw new ArgumentException("The string '" + nodeValue + "' could not be converted to a recognized output image format.");
								}
								if (!formatsRead)
								{
									_OutputConfig.OutputFormats = new ImageFormat[0];
									formatsRead = true;
								}
								Array.Resize(ref _OutputConfig.OutputFormats, _OutputConfig.OutputFormats.Length + 1);
								_OutputConfig.OutputFormats[_OutputConfig.OutputFormats.Length - 1] = format;
								break;
							case "RenameRGBFiles":
								_OutputConfig.RenameRGBFiles = StringToBool(nodeValue);
								break;
							case "OutputDirectoryName":
								_OutputConfig.OutputDirectoryName = nodeValue;
								break;
						}
						break;
				}
			}
		}
	}
}
