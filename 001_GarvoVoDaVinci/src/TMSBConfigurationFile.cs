using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Xml;

namespace GarvoVo.DaVinci
{
	/// <summary>
	/// The base of every configuration file reader. A configuration file is an XML document whose
	/// root holds the common details (Type, Name, Description, Author, Created, LastModified and
	/// Warnings) followed by the type-specific sections, which the derived class reads.
	/// </summary>
	public class TMSBConfigurationFile : IComparable
	{
		/// <summary>
		/// The folder beside the programs that holds the configuration files shipped with them.
		/// </summary>
		public const string BuiltInConfigDirectoryName = "Configuration";

		protected TMSBConfigurationFileType _FileType;
		protected string _Name;
		protected string _Description;
		protected string _Author;
		protected DateTime _Created;
		protected DateTime _LastModified;
		protected string _Warnings;
		protected string _FilePath;

		public TMSBConfigurationFileType FileType
		{
			get { return _FileType; }
			set { _FileType = value; }
		}

		public string Name
		{
			get { return _Name; }
			set { _Name = value; }
		}

		public string Description
		{
			get { return _Description; }
			set { _Description = value; }
		}

		public string Author
		{
			get { return _Author; }
			set { _Author = value; }
		}

		public DateTime Created
		{
			get { return _Created; }
			set { _Created = value; }
		}

		public DateTime LastModified
		{
			get { return _LastModified; }
			set { _LastModified = value; }
		}

		public string Warnings
		{
			get { return _Warnings; }
			set { _Warnings = value; }
		}

		public string FilePath
		{
			get { return _FilePath; }
		}

		public TMSBConfigurationFile()
		{
			_Name = "";
			_Description = "";
			_Author = "";
			_Created = DateTime.UtcNow;
			_LastModified = _Created;
			_Warnings = "";
			_FilePath = "";
		}

		/// <summary>
		/// Reads only the common details of a file, as the configuration lists show them.
		/// </summary>
		public TMSBConfigurationFile(string configFileName) : this()
		{
			ReadData(configFileName);
		}

		/// <summary>
		/// Opens the file, reads the common details, then hands the stream to
		/// ReadTypeSpecificData. A name that is not found as given is looked up in the personal
		/// and built-in configuration folders.
		/// </summary>
		public void ReadData(string configFileName)
		{
			_FilePath = Path.GetFullPath(FindConfigurationFile(configFileName));
			using (FileStream stream = new FileStream(_FilePath, FileMode.Open, FileAccess.Read))
			{
				XmlTextReader reader = new XmlTextReader(stream);
				reader.XmlResolver = null;
				string elementName = "";
				// Only the direct children of the root are common details, so values of the same
				// name inside the type-specific sections are left to the derived class.
				while (reader.Read())
				{
					if (reader.NodeType == XmlNodeType.Element)
					{
						elementName = reader.Depth == 1 ? reader.Name : "";
					}
					else if (reader.NodeType == XmlNodeType.EndElement)
					{
						elementName = "";
					}
					else if (reader.NodeType == XmlNodeType.Text)
					{
						string value = reader.Value.Trim();
						switch (elementName)
						{
							case "Type": _FileType = (TMSBConfigurationFileType)Enum.Parse(typeof(TMSBConfigurationFileType), value, true); break;
							case "Name": _Name = value; break;
							case "Description": _Description = value; break;
							case "Author": _Author = value; break;
							case "Created": _Created = XmlConvert.ToDateTime(value, XmlDateTimeSerializationMode.Utc); break;
							case "LastModified": _LastModified = XmlConvert.ToDateTime(value, XmlDateTimeSerializationMode.Utc); break;
							case "Warnings": _Warnings = value; break;
						}
					}
				}
				stream.Position = 0;
				ReadTypeSpecificData(stream);
			}
		}

		/// <summary>
		/// Reads the sections of one kind of file. The base class reads none.
		/// </summary>
		protected virtual void ReadTypeSpecificData(Stream sourceStream)
		{
		}

		/// <summary>
		/// Writes the common details and the type-specific sections to the specified file, in
		/// UTF-16 as the export reads it.
		/// </summary>
		public void WriteData(string configFileName)
		{
			_LastModified = DateTime.UtcNow;
			XmlTextWriter writer = new XmlTextWriter(configFileName, System.Text.Encoding.Unicode);
			writer.Formatting = Formatting.Indented;
			writer.WriteStartDocument();
			writer.WriteStartElement("TMSBConfiguration");
			writer.WriteElementString("Type", _FileType.ToString());
			writer.WriteElementString("Name", _Name);
			writer.WriteElementString("Description", _Description);
			writer.WriteElementString("Author", _Author);
			writer.WriteElementString("Created", XmlConvert.ToString(_Created, XmlDateTimeSerializationMode.Utc));
			writer.WriteElementString("LastModified", XmlConvert.ToString(_LastModified, XmlDateTimeSerializationMode.Utc));
			writer.WriteElementString("Warnings", _Warnings);
			WriteTypeSpecificData(writer);
			writer.WriteEndElement();
			writer.WriteEndDocument();
			writer.Close();
			_FilePath = Path.GetFullPath(configFileName);
		}

		/// <summary>
		/// Writes the sections of one kind of file. The base class writes none.
		/// </summary>
		protected virtual void WriteTypeSpecificData(XmlTextWriter oWriter)
		{
		}

		/// <summary>
		/// Accepts true/false, yes/no and 1/0 in any case.
		/// </summary>
		protected bool StringToBool(string value)
		{
			switch (value.Trim().ToLower())
			{
				case "true":
				case "yes":
				case "1":
					return true;
				case "false":
				case "no":
				case "0":
					return false;
			}
			throw new ArgumentException("The string '" + value + "' could not be converted to a boolean value.");
		}

		public int CompareTo(object obj)
		{
			return string.Compare(Name, ((TMSBConfigurationFile)obj).Name, StringComparison.CurrentCultureIgnoreCase);
		}

		public static string GetPersonalConfigDirectoryName()
		{
			return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TMSB");
		}

		public static string GetBuiltInConfigDirectoryName()
		{
			return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, BuiltInConfigDirectoryName);
		}

		/// <summary>
		/// Returns the path as given when that file exists, otherwise the file of that name in the
		/// personal configuration folder, then in the built-in one.
		/// </summary>
		public static string FindConfigurationFile(string configFileName)
		{
			if (!File.Exists(configFileName))
			{
				foreach (string directory in new string[] { GetPersonalConfigDirectoryName(), GetBuiltInConfigDirectoryName() })
				{
					string candidate = Path.Combine(directory, Path.GetFileName(configFileName));
					if (File.Exists(candidate))
					{
						return candidate;
					}
				}
			}
			return configFileName;
		}

		/// <summary>
		/// Lists the configuration files of one type in the personal folder and, unless
		/// personalFilesOnly is set, in the built-in folder. Files that can't be read are left out.
		/// </summary>
		public static TMSBConfigurationFile[] GetConfigurationFiles(bool personalFilesOnly, TMSBConfigurationFileType fileType)
		{
			ArrayList files = new ArrayList();
			ArrayList directories = new ArrayList();
			directories.Add(GetPersonalConfigDirectoryName());
			if (!personalFilesOnly)
			{
				directories.Add(GetBuiltInConfigDirectoryName());
			}
			foreach (string directory in directories)
			{
				if (!Directory.Exists(directory))
				{
					continue;
				}
				foreach (string filePath in Directory.GetFiles(directory, "*.xml"))
				{
					try
					{
						TMSBConfigurationFile file = new TMSBConfigurationFile(filePath);
						if (file.FileType == fileType)
						{
							files.Add(file);
						}
					}
					catch (Exception)
					{
					}
				}
			}
			return (TMSBConfigurationFile[])files.ToArray(typeof(TMSBConfigurationFile));
		}

		/// <summary>
		/// Opens the configuration file of the specified name from the configuration folders.
		/// </summary>
		public Stream GetConfigurationStream(string fileName)
		{
			return new FileStream(FindConfigurationFile(fileName), FileMode.Open, FileAccess.Read);
		}

		/// <summary>
		/// Opens a resource embedded in the specified assembly, found by the end of its name.
		/// </summary>
		public static Stream GetEmbeddedFileStream(Assembly assembly, string fileName)
		{
			foreach (string resourceName in assembly.GetManifestResourceNames())
			{
				if (resourceName == fileName || resourceName.EndsWith("." + fileName))
				{
					return assembly.GetManifestResourceStream(resourceName);
				}
			}
			throw new FileNotFoundException("The embedded file '" + fileName + "' was not found.");
		}
	}
}
