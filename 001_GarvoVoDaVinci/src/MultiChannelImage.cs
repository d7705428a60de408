using System;

namespace GarvoVo.DaVinci
{
	/// <summary>
	/// An image made of one or more greyscale channels.
	/// </summary>
	public class MultiChannelImage : OutputImage
	{
		protected GreyscaleChannel[] _Channels;
		protected bool _UseInStandardLumaColourImages;
		protected bool _UseAsLuminanceChannel;

		public MultiChannelImage(ImageCube parentCube) : base(parentCube)
		{
			_Channels = new GreyscaleChannel[0];
			_UseInStandardLumaColourImages = true;
		}

		public GreyscaleChannel[] Channels
		{
			get { return _Channels; }
			set
			{
				_Channels = value;
				GenerateName();
			}
		}

		/// <summary>
		/// True when the image may give the luminance of other images.
		/// </summary>
		public bool UseAsLuminanceChannel
		{
			get { return _UseAsLuminanceChannel; }
			set { _UseAsLuminanceChannel = value; }
		}

		public void AddChannel(GreyscaleChannel channel)
		{
			Array.Resize(ref _Channels, _Channels.Length + 1);
			_Channels[_Channels.Length - 1] = channel;
		}

		public bool UseInStandardLumaColourImages
		{
			get { return _UseInStandardLumaColourImages; }
			set { _UseInStandardLumaColourImages = value; }
		}

		/// <summary>
		/// True when any two of the channels are based on mutually exclusive bands.
		/// </summary>
		public bool HasMutuallyExclusiveBands()
		{
			for (int i = 0; i < _Channels.Length; i++)
			{
				for (int j = i + 1; j < _Channels.Length; j++)
				{
					if (_Channels[i].HasMutuallyExclusiveBands(_Channels[j]))
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// True when any of the channels is based on a band mutually exclusive with a band of the
		/// specified channel.
		/// </summary>
		public bool HasMutuallyExclusiveBands(GreyscaleChannel channel)
		{
			foreach (GreyscaleChannel ownChannel in _Channels)
			{
				if (ownChannel.HasMutuallyExclusiveBands(channel))
				{
					return true;
				}
			}
			return false;
		}
	}
}
