using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace GarvoVo.DaVinci
{
	/// <summary>
	/// The base of every image that the generated script writes: its name, its files in the
	/// output formats, its transformations, and the script code that reads, writes and frees it.
	/// </summary>
	public class OutputImage
	{
		protected ImageCube _ParentCube;
		protected string _ImageName;
		protected string _UserDefinedName;
		protected string _NamePrefix;
		protected string _NameSuffix;
		protected string _NameComponentSeparator;
		protected string _TemporaryObjectNamePrefix;
		protected ImageFormat[] _OutputFormats;
		protected TransformationProfileCollection _InputTransformations;
		protected TransformationProfileCollection _OutputTransformations;
		protected bool _IsCustomImage;
		protected bool _IncludeInSecondOrderImages;
		protected bool _WillBeCreatedByScript;
		protected bool _WillOverwriteExistingData;

		public OutputImage(ImageCube parentCube)
		{
			_ParentCube = parentCube;
			_ImageName = "";
			_UserDefinedName = "";
			_NamePrefix = "";
			_NameSuffix = "";
			_NameComponentSeparator = "-";
			_TemporaryObjectNamePrefix = "tmp_";
			_OutputFormats = new ImageFormat[] { ImageFormat.PNG };
			_InputTransformations = new TransformationProfileCollection();
			_OutputTransformations = new TransformationProfileCollection();
			_IsCustomImage = false;
			_IncludeInSecondOrderImages = true;
		}

		public ImageCube ParentCube
		{
			get { return _ParentCube; }
			set { _ParentCube = value; }
		}

		/// <summary>
		/// The user-defined name when one is set, otherwise the generated name.
		/// </summary>
		public string ImageName
		{
			get { return _ImageName; }
		}

		public string UserDefinedName
		{
			get { return _UserDefinedName; }
			set
			{
				_UserDefinedName = value;
				GenerateName();
			}
		}

		public string NamePrefix
		{
			get { return _NamePrefix; }
			set
			{
				_NamePrefix = value;
				GenerateName();
			}
		}

		public ImageFormat[] OutputFormats
		{
			get { return _OutputFormats; }
			set { _OutputFormats = value; }
		}

		public TransformationProfileCollection InputTransformations
		{
			get { return _InputTransformations; }
			set { _InputTransformations = value; }
		}

		public TransformationProfileCollection OutputTransformations
		{
			get { return _OutputTransformations; }
			set { _OutputTransformations = value; }
		}

		public bool IsCustomImage
		{
			get { return _IsCustomImage; }
			set { _IsCustomImage = value; }
		}

		public bool IncludeInSecondOrderImages
		{
			get { return _IncludeInSecondOrderImages; }
			set { _IncludeInSecondOrderImages = value; }
		}

		public bool WillBeCreatedByScript
		{
			get { return _WillBeCreatedByScript; }
		}

		public string GetName()
		{
			return ImageName;
		}

		/// <summary>
		/// Sets ImageName: the user-defined name when there is one, otherwise the name the class
		/// generates.
		/// </summary>
		public void GenerateName()
		{
			if (_UserDefinedName != null && _UserDefinedName != "")
			{
				_ImageName = _UserDefinedName;
			}
			else
			{
				_GenerateName();
			}
		}

		protected virtual void _GenerateName()
		{
			_ImageName = _NamePrefix + _NameSuffix;
		}

		/// <summary>
		/// Wraps a name in parentheses when it holds anything but letters, digits and
		/// underscores, so that it stays one component of a longer name. "Red" stays "Red",
		/// "Red-Green" becomes "(Red-Green)".
		/// </summary>
		public static string WrapNameComponentIfComplex(string nameComponent)
		{
			if (Regex.IsMatch(nameComponent, "[^0-9A-Za-z_]"))
			{
				return "(" + nameComponent + ")";
			}
			return nameComponent;
		}

		public static string GetFileExtension(ImageFormat format)
		{
			switch (format)
			{
				case ImageFormat.TIFF: return ".tif";
				case ImageFormat.JPEG: return ".jpg";
				default: return ".png";
			}
		}

		public static string GetScriptFileTypeName(ImageFormat format)
		{
			switch (format)
			{
				case ImageFormat.TIFF: return "tiff";
				case ImageFormat.JPEG: return "jpg";
				default: return "png";
			}
		}

		public static bool AllOutputFilesExist(string filePathWithoutExtension, ImageFormat[] formats)
		{
			foreach (ImageFormat format in formats)
			{
				if (!File.Exists(filePathWithoutExtension + GetFileExtension(format)))
				{
					return false;
				}
			}
			return true;
		}

		public static bool AnyOutputFilesExist(string filePathWithoutExtension, ImageFormat[] formats)
		{
			foreach (ImageFormat format in formats)
			{
				if (File.Exists(filePathWithoutExtension + GetFileExtension(format)))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The path of this image's files in the cube's output directory, without extension.
		/// </summary>
		public string GetFilePathWithoutExtension()
		{
			return Path.Combine(_ParentCube.BaseOutputDirectory, _ImageName);
		}

		/// <summary>
		/// The path of the file in the first output format, which other images read this image
		/// from.
		/// </summary>
		public string GetFilePathWithPrimaryExtension()
		{
			return GetFilePathWithoutExtension() + GetFileExtension(_OutputFormats[0]);
		}

		/// <summary>
		/// Applies this image's output transformations to the object, then writes it in each of
		/// its output formats.
		/// </summary>
		public string GetImageFileWriteCode(string scriptObjectName, bool regenerateExistingFiles)
		{
			return GetTransformationScriptCode(scriptObjectName, _OutputTransformations)
				+ GetImageFileWriteCode(scriptObjectName, _OutputFormats, GetFilePathWithoutExtension(), regenerateExistingFiles);
		}

		/// <summary>
		/// Assigns the object its own value wrapped in the transformations, or nothing when there
		/// are none.
		/// </summary>
		public static string GetTransformationScriptCode(string scriptObjectName, TransformationProfileCollection transformations)
		{
			string transformed = transformations.WrapScriptObjectInTransformationCode(scriptObjectName);
			if (transformed == scriptObjectName)
			{
				return "";
			}
			return scriptObjectName + " = " + transformed + Environment.NewLine;
		}

		/// <summary>
		/// One write per output format. Unless existing files are regenerated, a format whose
		/// file exists gets only an information comment.
		/// </summary>
		public static string GetImageFileWriteCode(string scriptObjectName, ImageFormat[] formats, string filePathWithoutExtension, bool regenerateExistingFiles)
		{
			StringBuilder sb = new StringBuilder();
			foreach (ImageFormat format in formats)
			{
				string filePath = filePathWithoutExtension + GetFileExtension(format);
				if (!regenerateExistingFiles && File.Exists(filePath))
				{
					sb.Append("# Information: the file '" + filePath + "' already exists and will not be overwritten.");
				}
				else
				{
					sb.Append("write(" + scriptObjectName + ", \"" + filePath + "\", type = " + GetScriptFileTypeName(format) + ", force = 1)");
				}
				sb.Append(Environment.NewLine);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Reads this image's file into the named object.
		/// </summary>
		public virtual string GetReadScriptCode(string scriptObjectName)
		{
			return _GetReadScriptCode("", scriptObjectName, GetFilePathWithPrimaryExtension());
		}

		/// <summary>
		/// Reads a file into the named object. A plane in the form [0,0,x] reads only plane x of
		/// the file; an empty plane reads all of it.
		/// </summary>
		protected static string _GetReadScriptCode(string plane, string scriptObjectName, string filePath)
		{
			return scriptObjectName + " = " + GetReadExpression(plane, filePath) + Environment.NewLine;
		}

		protected static string GetReadExpression(string plane, string filePath)
		{
			string planeIndex = "";
			if (plane != "")
			{
				Match planeNumber = Regex.Match(plane, @"\[0,0,([0-9]+)\]");
				planeIndex = "[,," + (int.Parse(planeNumber.Groups[1].Value) + 1).ToString() + "]";
			}
			return "read(\"" + filePath + "\")" + planeIndex;
		}

		public static string GetDeallocationScriptCode(string scriptObjectName)
		{
			return "delete(" + scriptObjectName + ")" + Environment.NewLine;
		}

		/// <summary>
		/// Replaces each %Name% of the cube's script variables with its value.
		/// </summary>
		public static string ExecuteGlobalScriptPostProcessing(ImageCube cube, string scriptCode)
		{
			if (cube != null && cube.ProcessingConfig != null)
			{
				foreach (ScriptVariable variable in cube.ProcessingConfig.ScriptVariables)
				{
					scriptCode = scriptCode.Replace("%" + variable.Name + "%", variable.Value);
				}
			}
			return scriptCode;
		}

		public virtual string GetCreationScriptCode(string scriptTargetObjectName, bool regenerateExistingFiles)
		{
			throw new NotSupportedException("The image '" + ImageName + "' has no creation code of its own.");
		}

		/// <summary>
		/// True when the image uses a channel that its kind of image may not use.
		/// </summary>
		public virtual bool ContainsDisallowedChannels()
		{
			return false;
		}
	}
}
