/*
 * Reads tinting colours and colour gradients from an XML stream into a TMSBColourConfiguration
 * using a small state machine. The constructor creates that configuration object first and then
 * calls ReadData, whose override ReadTypeSpecificData adds every parsed entry to it. Opening tags
 * move the parser inward through the nesting, and closing tags move it back out and commit the
 * finished entry. Text nodes fill fields of the entry being built, chosen by the current state and
 * the most recent element name.
 */
using System;
using System.IO;
using Microsoft.Win32;
using System.Xml;
using GarvoVo.Utility;

namespace GarvoVo.DaVinci
{
	/// <summary>
	/// Derived from <see cref="ConfigurationFile" />, this class
	/// creates a storage object specifically for
	/// <see cref="TMSBColourConfiguration" /> objects read from a
	/// file.
	/// </summary>
	public class TMSBColourConfigurationFile:TMSBConfigurationFile
	{
		/// <summary>
		/// The states of the parser while reading the
		/// configuration file.
		/// </summary>
		protected enum ConfigProcessingState
		{
			/// <summary>
			/// Each state is one nesting level: Normal, then TintingColourSection, then
			/// TintingColour; or Normal, then GradientMain, then Gradient, then GradientColour.
			/// </summary>
			Normal = 0,
			TintingColourSection = 1,
			TintingColour = 2,
			GradientMain = 3,
			Gradient = 4,
			GradientColour = 5
		}
		/// <summary>
		/// A storage variable for the value of the property
		/// <see cref="ColourConfig" />.
		/// </summary>
		protected TMSBColourConfiguration _ColourConfig;
		/// <summary>
		/// The TMSBColourConfiguration object that will be
		/// populated by this instance from an XML config file.
		/// </summary>
		public TMSBColourConfiguration ColourConfig
		{
			get { return _ColourConfig; }
			set { _ColourConfig = value; }
		}
		/// <summary>
		/// Constructs/initialises an instance of the
		/// TMSBColourConfigurationFile class.
		/// </summary>
		/// <param name="configFileName" type="string">
		/// The path and file name of the file to read data
		/// from.
		/// </param>
		public TMSBColourConfigurationFile(string configFileName)
		{
			// This must come before ReadData, since the parser adds tinting colours and gradients
			// to ColourConfig and would otherwise dereference null.
			ColourConfig = new TMSBColourConfiguration();
			ReadData(configFileName);
		}
		/// <summary>
		/// Reads the tinting colours and colour gradients. This
		/// procedure is one of the 'child' procedures
		/// called from <see cref="ConfigurationFile.ReadData" />.
		/// </summary>
		/// <param name="sourceStream" type="Stream">
		/// The stream to read data from.
		/// </param>
		protected override void ReadTypeSpecificData(Stream sourceStream)
		{
			XmlTextReader tr = new XmlTextReader(sourceStream);
			// With no resolver, external DTDs and entities referenced by the file are not fetched.
			tr.XmlResolver = null;
			// This holds the name of the last start or end tag seen; a following text node is
			// matched against it to decide which field gets the value.
			string currentElementName = "";
			ConfigProcessingState curState =
				ConfigProcessingState.Normal;
			
			TintingColourXMLParameters tintingColourParameters;
			tintingColourParameters = new
				TintingColourXMLParameters();
			
			// These builders are replaced on each matching start tag, so values from one entry do
			// not carry into the next.
			ColourGradient ColGradient = new ColourGradient();
			
			GradientColourXMLParameters gradientColourParameters;
			gradientColourParameters = new
				GradientColourXMLParameters();
			
			while(tr.Read())
			{
				switch(tr.NodeType)
				{
					case XmlNodeType.Element:
						currentElementName = tr.Name;
						// A tag that is not the one expected in the current state leaves the state
						// unchanged but still updates currentElementName; for example <Red> inside
						// <TintingColour> keeps state TintingColour, so its text is assigned to
						// the red component.
						switch(curState)
						{
							case ConfigProcessingState.Normal:
								switch(currentElementName)
								{
									case "TintingColours":
										curState =
											ConfigProcessingState.TintingColourSection;
										break;
									case "Gradients":
										curState =
											ConfigProcessingState.GradientMain;
										break;
								}
								break;
							case ConfigProcessingState.TintingColourSection:
								switch(currentElementName)
								{
									case "TintingColour":
										curState =
											ConfigProcessingState.TintingColour;
										tintingColourParameters
											= new TintingColourXMLParameters();
										break;
								}
								break;
							case ConfigProcessingState.GradientMain:
								switch(currentElementName)
								{
									case "Gradient":
										curState =
											ConfigProcessingState.Gradient;
										ColGradient = new
											ColourGradient();
										break;
								}
								break;
							case ConfigProcessingState.Gradient:
								switch(currentElementName)
								{
									case "GradientColour":
										curState =
											ConfigProcessingState.GradientColour;
										gradientColourParameters
											= new GradientColourXMLParameters();
										break;
								}
								break;
						}
						break;
					case XmlNodeType.EndElement:
						currentElementName = tr.Name;
						// A closing tag changes state only if it closes the element that opened
						// that state, so </Red> or </Name> leave the state unchanged.
						switch(curState)
						{
							case ConfigProcessingState.TintingColourSection:
								switch(currentElementName)
								{
									case "TintingColours":
										curState =
											ConfigProcessingState.Normal;
										break;
								}
								break;
							case ConfigProcessingState.TintingColour:
								switch(currentElementName)
								{
									case "TintingColour":
										curState =
											ConfigProcessingState.TintingColourSection;
										// The tinting colour is built only here, after all its
										// child values have been read.
										ColourConfig.AddTintingColour(
											TintingColour.FromXMLParameters(
											tintingColourParameters));
										break;
								}
								break;
							case ConfigProcessingState.GradientMain:
								switch(currentElementName)
								{
									case "Gradients":
										curState =
											ConfigProcessingState.Normal;
										break;
								}
								break;
							case ConfigProcessingState.Gradient:
								switch(currentElementName)
								{
									case "Gradient":
										curState =
											ConfigProcessingState.GradientMain;
										// Colours were appended to ColGradient while it was open,
										// so the gradient is added complete; the next <Gradient>
										// creates a new object rather than reusing this one.
										ColourConfig.AddColourGradient(
											ColGradient);
										break;
								}
								break;
							case ConfigProcessingState.GradientColour:
								switch(currentElementName)
								{
									case "GradientColour":
										curState =
											ConfigProcessingState.Gradient;
										ColGradient.AddColour(
											GradientColour.FromXMLParameters(
											gradientColourParameters));
										break;
								}
								break;
						}
						break;
					case XmlNodeType.Text:
						// Surrounding whitespace is removed before names are stored or numbers are
						// parsed.
						string trimmedVal = tr.Value.Trim();
						switch(curState)
						{
							case ConfigProcessingState.TintingColour:
								switch(currentElementName)
								{
									// Example:
									// <TintingColour><Name>Amber</Name><Red>1.0</Red></TintingColour>
									// sets the name to "Amber" and Red to 1.0, then the closing
									// tag adds the tint and returns to TintingColourSection.
									case "Name":
										tintingColourParameters.TintingColourName =
											trimmedVal;
										break;
									case "Format":
										tintingColourParameters.ColourParameters.Format =
											trimmedVal;
										break;
									case "Red":
										tintingColourParameters.ColourParameters.Red =
											FormatConverter.StringToFloat(trimmedVal);
										break;
									case "Green":
										tintingColourParameters.ColourParameters.Green =
											FormatConverter.StringToFloat(trimmedVal);
										break;
									case "Blue":
										tintingColourParameters.ColourParameters.Blue =
											FormatConverter.StringToFloat(trimmedVal);
										break;
								}
								break;
							case ConfigProcessingState.Gradient:
								switch(currentElementName)
								{
									// Name is the only field read at gradient level; colour values
									// are read only while in the GradientColour state.
									case "Name":
										ColGradient.GradientName =
											trimmedVal;
										break;
								}
								break;
							case ConfigProcessingState.GradientColour:
								switch(currentElementName)
								{
									case "Position":
										// Position is parsed as an integer, while the colour
										// components are parsed as floats.
										gradientColourParameters.Position =
											FormatConverter.StringToInt(trimmedVal);
										break;
									case "Format":
										gradientColourParameters.ColourParameters.Format =
											trimmedVal;
										break;
									case "Red":
										gradientColourParameters.ColourParameters.Red =
											FormatConverter.StringToFloat(trimmedVal);
										break;
									case "Green":
										gradientColourParameters.ColourParameters.Green =
											FormatConverter.StringToFloat(trimmedVal);
										break;
									case "Blue":
										gradientColourParameters.ColourParameters.Blue =
											FormatConverter.StringToFloat(trimmedVal);
										break;
								}
								break;
						}
						break;
					case XmlNodeType.Attribute:
						break;
				}
			}
		}
	}
}
