/*
 * Loads and saves the engine controller's run settings as XML, held in a
 * TMSBEngineControllerConfiguration. Reading streams through the document, remembers the latest
 * start or end tag name, and gives each text node to the setting whose element name matches,
 * converting it with StringToBool, FormatConverter or the configuration's string helpers. Writing
 * emits the same settings, one element each, inside an ExecutionOptions element. Two boolean
 * settings are stored inverted on disk, and the script processor path is resolved and checked for
 * existence as it is read.
 */
using System;
using System.IO;
using System.Xml;
using GarvoVo.Utility;

namespace GarvoVo.DaVinci
{
	public class TMSBEngineControllerConfigurationFile : TMSBConfigurationFile
	{
		/// <summary>
		/// Only one state exists and the reader never leaves it, so every text node is matched by
		/// element name alone.
		/// </summary>
		protected enum ConfigProcessingState
		{
			Normal
		}

		protected TMSBEngineControllerConfiguration _EngineControllerConfig;

		public TMSBEngineControllerConfiguration EngineControllerConfig
		{
			get { return _EngineControllerConfig; }
			set { _EngineControllerConfig = value; }
		}

		public TMSBEngineControllerConfigurationFile(string configFileName)
		{
			// ReadTypeSpecificData assigns into EngineControllerConfig without creating it, so the
			// object is built before ReadData; settings missing from the file keep whatever values
			// the new object starts with.
			_EngineControllerConfig = new TMSBEngineControllerConfiguration();

			ReadData(configFileName);
		}

		protected override void ReadTypeSpecificData(Stream sourceStream)
		{
			XmlTextReader reader = new XmlTextReader(sourceStream);
			// Clearing the resolver keeps the reader from fetching external DTDs or entities the
			// file refers to.
			reader.XmlResolver = null;

			// Holds the most recent start or end tag name. Nesting is not checked, so a known
			// element name is recognized anywhere in the document, inside ExecutionOptions or not.
			string nodeName = "";
			ConfigProcessingState state = ConfigProcessingState.Normal;

			while (reader.Read())
			{
				switch (reader.NodeType)
				{
					case XmlNodeType.Element:
						nodeName = reader.Name;
						break;
					// End tags also update the name, so text after a closing tag counts for the
					// element just closed: <LogPath>a</LogPath>b sets LogFilePath to "a", then to
					// "b".
					case XmlNodeType.EndElement:
						nodeName = reader.Name;
						break;
					// Only plain text nodes carry values. CDATA sections and attributes are not
					// read, and an empty element yields no text node, so its setting is left
					// unchanged.
					case XmlNodeType.Text:
						string nodeValue = reader.Value.Trim();

						switch (state)
						{
							case ConfigProcessingState.Normal:
								// Unlisted element names are skipped, and a repeated element
								// overwrites the value from an earlier one.
								switch (nodeName)
								{
									case "MinimumBandsInSourceDirectories":
										EngineControllerConfig.MinimumSourceBandsInInputDirectory = FormatConverter.StringToInt(nodeValue);
										break;
									case "ProcessDirectoriesRecursively":
										EngineControllerConfig.ScanInputDirectoriesRecursively = StringToBool(nodeValue);
										break;
									case "InputConfigurationFile":
										EngineControllerConfig.InputConfigFilePath = nodeValue;
										break;
									case "ProcessingConfigurationFile":
										EngineControllerConfig.ProcessingConfigFilePath = nodeValue;
										break;
									case "OutputConfigurationFile":
										EngineControllerConfig.OutputConfigFilePath = nodeValue;
										break;
									case "GenerateScripts":
										EngineControllerConfig.GenerateScripts = TMSBEngineControllerConfiguration.ScriptGenerationModeFromString(nodeValue);
										break;
									case "ExecuteScripts":
										EngineControllerConfig.ExecuteScripts = StringToBool(nodeValue);
										break;
									case "ScriptProcessorPath":
										// A rooted path is taken as given. A relative one is
										// resolved against the current directory, so bin/davinci
										// under /work becomes /work/bin/davinci.
										if (Path.IsPathRooted(nodeValue))
										{
											EngineControllerConfig.DaVinciCommand = nodeValue;
										}
										else
										{
											// GetFullPath throws on paths it cannot resolve, such
											// as ones with illegal characters; the command is then
											// left empty instead of the error ending the read.
											try
											{
												EngineControllerConfig.DaVinciCommand = Path.GetFullPath(nodeValue);
											}
											catch (Exception)
											{
												EngineControllerConfig.DaVinciCommand = "";
											}
										}

										// Either way the value is kept only if a file exists
										// there, so DaVinciCommand ends up a path to an existing
										// file or empty.
										if (EngineControllerConfig.DaVinciCommand != "" && !File.Exists(EngineControllerConfig.DaVinciCommand))
										{
											EngineControllerConfig.DaVinciCommand = "";
										}
										break;
									case "ScriptProcessorArguments":
										EngineControllerConfig.DaVinciCommandArgs = nodeValue;
										break;
									case "ScriptProcessPriority":
										EngineControllerConfig.DaVinciProcessPriority = TMSBEngineControllerConfiguration.ProcessPriorityClassFromString(nodeValue);
										break;
									// These element names differ from the properties they fill,
									// and the writer uses the same names, so a rename must change
									// both places.
									case "MaximumSimultaneousDirectories":
										EngineControllerConfig.EngineThreadCount = FormatConverter.StringToInt(nodeValue);
										break;
									case "MaximumSimultaneousImages":
										EngineControllerConfig.GlobalThreadCount = FormatConverter.StringToInt(nodeValue);
										break;
									case "SubscriptExecutionTimeLimit":
										EngineControllerConfig.ScriptExecutionTimeLimit = FormatConverter.StringToInt(nodeValue);
										break;
									case "CollectPerformanceData":
										EngineControllerConfig.CollectPerformanceData = StringToBool(nodeValue);
										break;
									case "MemoryUnits":
										EngineControllerConfig.MemoryUnits = TMSBEngineControllerConfiguration.MemoryRepresentationFromString(nodeValue);
										break;
									case "LogLevel":
										EngineControllerConfig.OutputLevel = TMSBEngineControllerConfiguration.OutputLevelFromString(nodeValue);
										break;
									case "LogPath":
										EngineControllerConfig.LogFilePath = nodeValue;
										break;
									case "LogMode":
										EngineControllerConfig.LogFileMode = TMSBEngineControllerConfiguration.LogModeFromString(nodeValue);
										break;
									case "IgnoreScriptErrors":
										// The file says whether errors are ignored while the
										// setting says whether to halt, so true in the file gives
										// HaltOnErrors false.
										EngineControllerConfig.HaltOnErrors = !StringToBool(nodeValue);
										break;
									case "KeepTemporaryFiles":
										// Negated the same way: KeepTemporaryFiles true gives
										// DeleteTemporaryFiles false.
										EngineControllerConfig.DeleteTemporaryFiles = !StringToBool(nodeValue);
										break;
									case "WriteScriptCodeEvenWhenNoFilesWillBeGenerated":
										EngineControllerConfig.WriteScriptCodeWhenNoImagesWillBeGenerated = StringToBool(nodeValue);
										break;
									case "DisplayImageThumbnails":
										EngineControllerConfig.DisplayImageThumbnails = StringToBool(nodeValue);
										break;
									case "ExecutionPlatformMode":
										EngineControllerConfig.ExecutionPlatformMode = TMSBEngineControllerConfiguration.ExecutionPlatformModeFromString(nodeValue);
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
		/// <summary>
		/// Writes the 23 settings the reader recognizes, in the order of its cases, each as its own
		/// element. They are enclosed in ExecutionOptions, for which the reader has no case, so it
		/// passes over it.
		/// </summary>
		protected override void WriteTypeSpecificData(XmlTextWriter oWriter)
		{
			oWriter.WriteStartElement("ExecutionOptions");

			oWriter.WriteStartElement("MinimumBandsInSourceDirectories");
			// Numbers and booleans go through XmlWriter.WriteValue in XML schema form, such as
			// true or false. The reader turns them back with FormatConverter.StringToInt and
			// StringToBool.
			oWriter.WriteValue(EngineControllerConfig.MinimumSourceBandsInInputDirectory);
			oWriter.WriteEndElement();	// MinimumBandsInSourceDirectories

			oWriter.WriteStartElement("ProcessDirectoriesRecursively");
			oWriter.WriteValue(EngineControllerConfig.ScanInputDirectoriesRecursively);
			oWriter.WriteEndElement();	// ProcessDirectoriesRecursively

			oWriter.WriteStartElement("InputConfigurationFile");
			oWriter.WriteValue(EngineControllerConfig.InputConfigFilePath);
			oWriter.WriteEndElement();	// InputConfigurationFile

			oWriter.WriteStartElement("ProcessingConfigurationFile");
			oWriter.WriteValue(EngineControllerConfig.ProcessingConfigFilePath);
			oWriter.WriteEndElement();	// ProcessingConfigurationFile

			oWriter.WriteStartElement("OutputConfigurationFile");
			oWriter.WriteValue(EngineControllerConfig.OutputConfigFilePath);
			oWriter.WriteEndElement();	// OutputConfigurationFile

			oWriter.WriteStartElement("GenerateScripts");
			oWriter.WriteValue(TMSBEngineControllerConfiguration.ScriptGenerationModeToString(EngineControllerConfig.GenerateScripts));
			oWriter.WriteEndElement();	// GenerateScripts

			oWriter.WriteStartElement("ExecuteScripts");
			oWriter.WriteValue(EngineControllerConfig.ExecuteScripts);
			oWriter.WriteEndElement();	// ExecuteScripts

			oWriter.WriteStartElement("ScriptProcessorPath");
			// Written as held, so a relative path read from the file is saved in its resolved
			// form, or empty if it was cleared.
			oWriter.WriteValue(EngineControllerConfig.DaVinciCommand);
			oWriter.WriteEndElement();	// ScriptProcessorPath

			oWriter.WriteStartElement("ScriptProcessorArguments");
			oWriter.WriteValue(EngineControllerConfig.DaVinciCommandArgs);
			oWriter.WriteEndElement();	// ScriptProcessorArguments

			oWriter.WriteStartElement("ScriptProcessPriority");
			oWriter.WriteValue(TMSBEngineControllerConfiguration.ProcessPriorityClassToString(EngineControllerConfig.DaVinciProcessPriority));
			oWriter.WriteEndElement();	// ScriptProcessPriority

			oWriter.WriteStartElement("MaximumSimultaneousDirectories");
			oWriter.WriteValue(EngineControllerConfig.EngineThreadCount);
			oWriter.WriteEndElement();	// MaximumSimultaneousDirectories

			oWriter.WriteStartElement("MaximumSimultaneousImages");
			oWriter.WriteValue(EngineControllerConfig.GlobalThreadCount);
			oWriter.WriteEndElement();	// MaximumSimultaneousImages

			oWriter.WriteStartElement("SubscriptExecutionTimeLimit");
			oWriter.WriteValue(EngineControllerConfig.ScriptExecutionTimeLimit);
			oWriter.WriteEndElement();	// SubscriptExecutionTimeLimit

			oWriter.WriteStartElement("CollectPerformanceData");
			oWriter.WriteValue(EngineControllerConfig.CollectPerformanceData);
			oWriter.WriteEndElement();	// CollectPerformanceData

			oWriter.WriteStartElement("MemoryUnits");
			oWriter.WriteValue(TMSBEngineControllerConfiguration.MemoryRepresentationToString(EngineControllerConfig.MemoryUnits));
			oWriter.WriteEndElement();	// MemoryUnits

			oWriter.WriteStartElement("LogLevel");
			oWriter.WriteValue(TMSBEngineControllerConfiguration.OutputLevelToString(EngineControllerConfig.OutputLevel));
			oWriter.WriteEndElement();	// LogLevel

			oWriter.WriteStartElement("LogPath");
			oWriter.WriteValue(EngineControllerConfig.LogFilePath);
			oWriter.WriteEndElement();	// LogPath

			oWriter.WriteStartElement("LogMode");
			oWriter.WriteValue(TMSBEngineControllerConfiguration.LogModeToString(EngineControllerConfig.LogFileMode));
			oWriter.WriteEndElement();	// LogMode

			oWriter.WriteStartElement("IgnoreScriptErrors");
			// Negated back so the file keeps its ignore-errors meaning and a round trip returns
			// the same HaltOnErrors value.
			oWriter.WriteValue(!EngineControllerConfig.HaltOnErrors);
			oWriter.WriteEndElement();	// IgnoreScriptErrors

			oWriter.WriteStartElement("KeepTemporaryFiles");
			oWriter.WriteValue(!EngineControllerConfig.DeleteTemporaryFiles);
			oWriter.WriteEndElement();	// KeepTemporaryFiles

			oWriter.WriteStartElement("WriteScriptCodeEvenWhenNoFilesWillBeGenerated");
			oWriter.WriteValue(EngineControllerConfig.WriteScriptCodeWhenNoImagesWillBeGenerated);
			oWriter.WriteEndElement();	// WriteScriptCodeEvenWhenNoFilesWillBeGenerated

			oWriter.WriteStartElement("DisplayImageThumbnails");
			oWriter.WriteValue(EngineControllerConfig.DisplayImageThumbnails);
			oWriter.WriteEndElement();	// DisplayImageThumbnails

			oWriter.WriteStartElement("ExecutionPlatformMode");
			oWriter.WriteValue(TMSBEngineControllerConfiguration.ExecutionPlatformModeToString(EngineControllerConfig.ExecutionPlatformMode));
			oWriter.WriteEndElement();	// ExecutionPlatformMode

			oWriter.WriteEndElement();	// ExecutionOptions
		}

	}
}
