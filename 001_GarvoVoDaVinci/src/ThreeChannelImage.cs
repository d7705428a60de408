/*
 * Models a false colour image whose three greyscale channels feed red, green and blue in array
 * order. Its name is built from the three channel names once all are set. GetCreationScriptCode
 * emits script that reads each channel into a temporary object, applies the image's input
 * transformations, stacks the three along z, writes the output files and frees the temporaries.
 * IsRGBImage and RemovePrefixIfRGB let a caller drop the prefix when each channel is exactly one
 * named band.
 */
using System;
using System.Text;

namespace GarvoVo.DaVinci
{
	/// <summary>
	/// Class representing an image containing three channels.
	/// </summary>
	public class ThreeChannelImage : MultiChannelImage
	{
		/// <summary>
		/// Starts with three empty slots. IsRGBImage, ContainsDisallowedChannels and script
		/// generation dereference every slot, so they need all three filled.
		/// </summary>
		public ThreeChannelImage(ImageCube parentCube) : base(parentCube)
		{
			this._NamePrefix = "FC-3C-";
			this._ImageName = "";
			this._Channels = new GreyscaleChannel[3];
		}
		public ThreeChannelImage(ImageCube parentCube, GreyscaleChannel[] channels): this(parentCube)
		{
			// A null array fails on Length before this check is reached.
			if (channels.Length != 3)
			{
				throw (new ArgumentException("A channel array passed to the constructor for this class must contain exactly three channels."));
			}
			this.Channels = channels;
		}
		protected override void _GenerateName()
		{
			// Leaves the current name unchanged until every channel exists and has a non-empty
			// name. With channels named a, b and c, the name is "FC-3C-", then a, the separator,
			// b, the separator, c and the suffix, with each channel part passed through
			// WrapNameComponentIfComplex.
			if (this._Channels[0] == null || this._Channels[1] == null || this._Channels[2] == null)
			{
				return;
			}
			if (this._Channels[0].ImageName == "" || this._Channels[1].ImageName == "" || this._Channels[2].ImageName == "")
			{
				return;
			}
			StringBuilder nameBuilder = new StringBuilder(this._NamePrefix);
			nameBuilder.Append(OutputImage.WrapNameComponentIfComplex(this._Channels[0].ImageName));
			nameBuilder.Append(this._NameComponentSeparator);
			nameBuilder.Append(OutputImage.WrapNameComponentIfComplex(this._Channels[1].ImageName));
			nameBuilder.Append(this._NameComponentSeparator);
			nameBuilder.Append(OutputImage.WrapNameComponentIfComplex(this._Channels[2].ImageName));
			nameBuilder.Append(this._NameSuffix);
			this._ImageName = nameBuilder.ToString();
		}

		public override string GetCreationScriptCode(string scriptTargetObjectName, bool regenerateExistingFiles)
		{
			string fileName = this.GetFilePathWithoutExtension();

			StringBuilder code = new StringBuilder();
			// When regeneration is off and every output format already exists, only an information
			// comment is returned. In that case _WillBeCreatedByScript stays as it was, and global
			// post-processing is not applied to the text.
			if (regenerateExistingFiles == false && OutputImage.AllOutputFilesExist(fileName, this.OutputFormats) == true)
			{
				code.Append("# Information: all file-type variations of the three-channel false colour image '");
				code.Append(this._ImageName);
				code.Append("' already appear to exist. The option to regenerate existing files is not enabled, so the script will not overwrite them.");
				code.Append(Environment.NewLine);
				return (code.ToString());
			}
			this._WillBeCreatedByScript = true;
			code.Append("# Create the '");
			code.Append(this._ImageName);
			code.Append("' three-channel false colour image");
			code.Append(Environment.NewLine);
			// Overwriting is flagged when even one format exists, not only when all of them do.
			if (regenerateExistingFiles == true && OutputImage.AnyOutputFilesExist(fileName, this.OutputFormats) == true)
			{
				code.Append("# Warning: one or more variations of the target file already exist, but will be overwritten as the option to regenerate existing files is enabled.");
				code.Append(Environment.NewLine);
				this._WillOverwriteExistingData = true;
			}
			code.Append(this.GetChannelReadCode("red", 0));
			code.Append(this.GetChannelReadCode("green", 1));
			code.Append(this.GetChannelReadCode("blue", 2));
			string tempNameRed = this._TemporaryObjectNamePrefix + "red";
			string tempNameGreen = this._TemporaryObjectNamePrefix + "green";
			string tempNameBlue = this._TemporaryObjectNamePrefix + "blue";
			// Each cat call here joins two objects, so red and green are joined first and blue is
			// appended to that result in a second call.
			code.Append(scriptTargetObjectName);
			code.Append(" = cat(");
			code.Append(tempNameRed);
			code.Append(", ");
			code.Append(tempNameGreen);
			code.Append(", axis = z)");
			code.Append(Environment.NewLine);
			code.Append(scriptTargetObjectName);
			code.Append(" = cat(");
			code.Append(scriptTargetObjectName);
			code.Append(", ");
			code.Append(tempNameBlue);
			code.Append(", axis = z)");
			code.Append(Environment.NewLine);

			// The files are written from the target object before it and the temporaries are
			// freed.
			code.Append(this.GetImageFileWriteCode(scriptTargetObjectName, regenerateExistingFiles));
			code.Append(OutputImage.GetDeallocationScriptCode(tempNameRed));
			code.Append(OutputImage.GetDeallocationScriptCode(tempNameGreen));
			code.Append(OutputImage.GetDeallocationScriptCode(tempNameBlue));
			code.Append(OutputImage.GetDeallocationScriptCode(scriptTargetObjectName));

			return (OutputImage.ExecuteGlobalScriptPostProcessing(this.ParentCube, code.ToString()));
		}

		/// <summary>
		/// Builds the read script for one slot into a temporary named by the prefix plus the colour
		/// word. Throws ArgumentException when the channel has no file path.
		/// </summary>
		protected string GetChannelReadCode(string channelName, int channelNumber)
		{
			string tempName = this._TemporaryObjectNamePrefix + channelName;
			string channelFilePath = this._Channels[channelNumber].GetFilePathWithPrimaryExtension();
			if (channelFilePath == "")
			{
				throw(new ArgumentException("No " + channelName + " channel has been defined for the three-channel image '" + this._ImageName + "'."));
			}
			// The image's input transformations apply to each channel as it is read.
			return (this._Channels[channelNumber].GetChannelFileReadScriptCode("", tempName)
				+ OutputImage.GetTransformationScriptCode(tempName, this._InputTransformations));
		}

		/// <summary>
		/// True only when each channel holds exactly one spectral band and those band names equal
		/// the given names in red, green, blue order. The comparison is exact and case-sensitive.
		/// </summary>
		public bool IsRGBImage(string redBandName, string greenBandName, string blueBandName)
		{
			if (this._Channels[0].SpectralBands.Length != 1)
			{
				return (false);
			}
			if (this._Channels[1].SpectralBands.Length != 1)
			{
				return (false);
			}
			if (this._Channels[2].SpectralBands.Length != 1)
			{
				return (false);
			}
			if (this._Channels[0].SpectralBands[0].BandName != redBandName)
			{
				return (false);
			}
			if (this._Channels[1].SpectralBands[0].BandName != greenBandName)
			{
				return (false);
			}
			if (this._Channels[2].SpectralBands[0].BandName != blueBandName)
			{
				return (false);
			}
			return (true);
		}

		/// <summary>
		/// Only ever clears the prefix; a non-RGB image keeps whatever prefix it already has.
		/// </summary>
		public void RemovePrefixIfRGB(string redBandName, string greenBandName, string blueBandName)
		{
			if (this.IsRGBImage(redBandName, greenBandName, blueBandName))
			{
				this.NamePrefix = "";
			}
		}

		/// <summary>
		/// Returns true as soon as any channel is not marked for three-channel use.
		/// </summary>
		public override bool ContainsDisallowedChannels()
		{
			foreach (GreyscaleChannel channel in this.Channels)
			{
				if (channel.UseAsThreeChannelChannel == false)
				{
					return (true);
				}
			}

			return (false);
		}
	}
}
