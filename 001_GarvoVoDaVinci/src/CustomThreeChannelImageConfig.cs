namespace GarvoVo.DaVinci
{
	/// <summary>
	/// Contains the properties and methods for a
	/// custom three-channel image profile.
	/// </summary>
	public class CustomThreeChannelImageConfig
	{
		/// <summary>
		/// The name the client has assigned to this image, which
		/// will be used for naming it - though this may be
		/// overridden by the validation procedure if any of the
		/// custom channel names contain spaces.
		/// </summary>
		protected string _UserDefinedName;
		/// <summary>
		/// The name of the greyscale image that will be used as
		/// the greyscale channel of the red band in the custom
		/// three-channel image.
		/// </summary>
		protected string _RedChannelName;
		/// <summary>
		/// The name of the greyscale image that will be used as
		/// the greyscale channel of the green band in the custom
		/// three-channel image.
		/// </summary>
		protected string _GreenChannelName;
		/// <summary>
		/// The name of the greyscale image that will be used as
		/// the greyscale channel of the blue band in the custom
		/// three-channel image.
		/// </summary>
		protected string _BlueChannelName;
		/// <summary>
		/// The <see cref="GreyscaleChannel" /> that will be used
		/// as the greyscale channel of the red band in the custom
		/// three-channel image.
		/// </summary>
		protected GreyscaleChannel _RedChannel;
		/// <summary>
		/// The <see cref="GreyscaleChannel" /> that will be used
		/// as the greyscale channel of the green band in the custom
		/// three-channel image.
		/// </summary>
		protected GreyscaleChannel _GreenChannel;
		/// <summary>
		/// The <see cref="GreyscaleChannel" /> that will be used
		/// as the greyscale channel of the blue band in the custom
		/// three-channel image.
		/// </summary>
		protected GreyscaleChannel _BlueChannel;
		/// <summary>
		/// True if the image is to be generated, otherwise false.
		/// </summary>
		protected bool _Generate;
		/// <summary>
		/// The input transformations for this custom three-channel
		/// image.
		/// </summary>
		protected TransformationProfileCollection _InputTransformations;
		/// <summary>
		/// The output transformations for this custom three-channel
		/// image.
		/// </summary>
		protected TransformationProfileCollection _OutputTransformations;
		/// <summary>
		/// If this is true, this custom three-channel image is
		/// treated like a first-order image and included in the
		/// creation of the second-order cube.
		/// </summary>
		protected bool _IncludeInSecondOrderImages;
		/// <summary>
		/// The name the client has assigned to this image, which
		/// will be used for naming it - though this may be
		/// overridden by the validation procedure if any of the
		/// custom channel names contain spaces.
		/// </summary>
		public string UserDefinedName
		{
			get { return _UserDefinedName; }
			set { _UserDefinedName = value; }
		}
		/// <summary>
		/// The name of the greyscale image that will be used as
		/// the greyscale channel of the red band in the custom
		/// three-channel image.
		/// </summary>
		public string RedChannelName
		{
			get { return _RedChannelName; }
			set	{ _RedChannelName = value; }
		}
		/// <summary>
		/// The name of the greyscale image that will be used as
		/// the greyscale channel of the green band in the custom
		/// three-channel image.
		/// </summary>
		public string GreenChannelName
		{
			get { return _GreenChannelName; }
			set	{ _GreenChannelName = value; }
		}
		/// <summary>
		/// The name of the greyscale image that will be used as
		/// the greyscale channel of the blue band in the custom
		/// three-channel image.
		/// </summary>
		public string BlueChannelName
		{
			get { return _BlueChannelName; }
			set	{ _BlueChannelName = value; }
		}
		/// <summary>
		/// The <see cref="GreyscaleChannel" /> that will be used
		/// as the greyscale channel of the red band in the custom
		/// three-channel image.
		/// </summary>
		public GreyscaleChannel RedChannel
		{
			get { return _RedChannel; }
			set	{ _RedChannel = value; }
		}
		/// <summary>
		/// The <see cref="GreyscaleChannel" /> that will be used
		/// as the greyscale channel of the green band in the custom
		/// three-channel image.
		/// </summary>
		public GreyscaleChannel GreenChannel
		{
			get { return _GreenChannel; }
			set	{ _GreenChannel = value; }
		}
		/// <summary>
		/// The <see cref="GreyscaleChannel" /> that will be used
		/// as the greyscale channel of the blue band in the custom
		/// three-channel image.
		/// </summary>
		public GreyscaleChannel BlueChannel
		{
			get { return _BlueChannel; }
			set	{ _BlueChannel = value; }
		}
		/// <summary>
		/// True if the image is to be generated, otherwise false.
		/// </summary>
		public bool Generate
		{
			get { return _Generate; }
			set	{ _Generate = value; }
		}
		/// <summary>
		/// The input transformations for this custom three-channel
		/// image.
		/// </summary>
		public TransformationProfileCollection InputTransformations
		{
			get { return _InputTransformations; }
			set { _InputTransformations = value; }
		}
		/// <summary>
		/// The output transformations for this custom three-channel
		/// image.
		/// </summary>
		public TransformationProfileCollection OutputTransformations
		{
			get { return _OutputTransformations; }
			set { _OutputTransformations = value; }
		}
		/// <summary>
		/// If this is true, this custom three-channel image is
		/// treated like a first-order image and included in the
		/// creation of the second-order cube.
		/// </summary>
		public bool IncludeInSecondOrderImages
		{
			get { return _IncludeInSecondOrderImages; }
			set { _IncludeInSecondOrderImages = value; }
		}
		/// <summary>
		/// Constructs a new instance of the
		/// <see cref="CustomThreeChannelImageConfig" /> class,
		/// and initialises the object.
		/// </summary>
		public CustomThreeChannelImageConfig()
		{
			// Set defaults
			_UserDefinedName = "";
			_RedChannelName = "";
			_GreenChannelName = "";
			_BlueChannelName = "";
			_Generate = true;
			// Both collections are created through their properties so that they are never null by
			// default.
			InputTransformations = new TransformationProfileCollection();
			OutputTransformations = new TransformationProfileCollection();
			// New profiles are included in second-order images unless configured otherwise.
			_IncludeInSecondOrderImages = true;
		}
		/// <summary>
		/// Gets references to the three greyscale channels specified
		/// in the instance variables in the specified
		/// <paramref name="cube" />.
		/// </summary>
		/// <param name="cube" type="ImageCube">
		/// The <see cref="ImageCube" /> to check.
		/// </param>
		public void GetChannelsFromImageCube(ImageCube cube)
		{
			// The channels are resolved in red, green, blue order, and the method stops at the
			// first one that is missing. Channels already found stay assigned, and Generate is set
			// to false.
			if(cube.ContainsGreyscaleChannel(RedChannelName))
			{
				RedChannel = cube.GetGreyscaleChannel(RedChannelName);
			}
			else
			{
				// Generate is only ever set to false here and never back to true, so calling this
				// again with a better cube does not re-enable generation.
				Generate = false;
				cube.CreateDebugMessage("Could not find the channel " +
					"'" + RedChannelName + "' in the image cube - the " +
					"custom three-channel image which references " +
					"this channel will not be created.");
				return;
			}
			
			if(cube.ContainsGreyscaleChannel(GreenChannelName))
			{
				GreenChannel = cube.GetGreyscaleChannel(GreenChannelName);
			}
			else
			{
				Generate = false;
				cube.CreateDebugMessage("Could not find the channel " +
					"'" + GreenChannelName + "' in the image cube - the " +
					"custom three-channel image which references " +
					"this channel will not be created.");
				return;
			}
			
			if(cube.ContainsGreyscaleChannel(BlueChannelName))
			{
				BlueChannel = cube.GetGreyscaleChannel(BlueChannelName);
			}
			else
			{
				Generate = false;
				cube.CreateDebugMessage("Could not find the channel " +
					"'" + BlueChannelName + "' in the image cube - the " +
					"custom three-channel image which references " +
					"this channel will not be created.");
			}
		}
	}
}
