/*
 * Holds an RGB colour as three floats, each checked by a property setter to lie in the inclusive
 * range 0 to 1, so every construction path ends in that check. The factory methods scale 8-bit or
 * 16-bit integer channels into that range, and the XML factories first turn the parameters' Format
 * string into an RGBValueFormat to pick the scaling. GradientColour adds an integer position from
 * 1 to 65536 and orders gradient colours by that position.
 */
using System;

namespace GarvoVo.DaVinci
{
	public class Colour
	{
		/// <summary>
		/// Backing fields are set directly only by the parameterless constructor; other writes go
		/// through the setters so the range check runs.
		/// </summary>
		protected float _Red;
		protected float _Green;
		protected float _Blue;

		public float Red
		{
			get
			{
				return _Red;
			}
			set
			{
				// Throws for values below 0 or above 1; both 0 and 1 themselves are accepted.
				CheckColourValue("red", value);
				_Red = value;
			}
		}

		public float Green
		{
			get
			{
				return _Green;
			}
			set
			{
				CheckColourValue("green", value);
				_Green = value;
			}
		}

		public float Blue
		{
			get
			{
				return _Blue;
			}
			set
			{
				CheckColourValue("blue", value);
				_Blue = value;
			}
		}

		public Colour()
		{
			_Red = 0.0f;
			_Green = 0.0f;
			_Blue = 0.0f;
		}

		/// <summary>
		/// Chains to the zeroing constructor, then assigns through the setters, so an out-of-range
		/// red throws before green or blue is assigned.
		/// </summary>
		public Colour(float red, float green, float blue) : this()
		{
			Red = red;
			Green = green;
			Blue = blue;
		}

		public static Colour From16BitRGB(int red, int green, int blue)
		{
			// Divides by 65535, so 65535 gives 1.0 and 32768 gives about 0.5; inputs above 65535
			// or below 0 throw from the setter.
			return new Colour(red / 65535.0f, green / 65535.0f, blue / 65535.0f);
		}

		public static Colour From8BitRGB(int red, int green, int blue)
		{
			// For example 255 gives 1.0 and 128 gives about 0.502; a value such as 300 gives about
			// 1.18 and the setter throws.
			return new Colour(red / 255.0f, green / 255.0f, blue / 255.0f);
		}

		protected void CheckColourValue(string channelName, float newValue)
		{
			if(newValue < 0.0f || newValue > 1.0f)
			{
				throw new System.ArgumentOutOfRangeException("The value for the " + channelName + " channel must be greater than zero but less than one.");
			}
		}

		public enum RGBValueFormat
		{
			Byte8,
			UInt16,
			Float32
		}

		public static RGBValueFormat RGBValueFormatFromString(string formatString)
		{
			// Trimming and lower-casing make " Byte8 " and "BYTE8" both match; a null string
			// throws a NullReferenceException here.
			string lowerMode = formatString.Trim().ToLower();
			switch(lowerMode)
			{
				case "byte8": return RGBValueFormat.Byte8;
				case "unsignedinteger16": return RGBValueFormat.UInt16;
				case "float32": return RGBValueFormat.Float32;
				default: throw new System.ArgumentException("The string '" + formatString + "' could not be converted to a recognized format for representing RGB values.");
			}
		}

		public static Colour FromXMLParameters(ColourXMLParameters xmlParams)
		{
			try
			{
				switch(RGBValueFormatFromString(xmlParams.Format))
				{
					// The float-to-int casts truncate, so a Red of 127.9 becomes 127 before
					// scaling.
					case RGBValueFormat.Byte8: return Colour.From8BitRGB((int)xmlParams.Red, (int)xmlParams.Green, (int)xmlParams.Blue);
					case RGBValueFormat.UInt16: return Colour.From16BitRGB((int)xmlParams.Red, (int)xmlParams.Green, (int)xmlParams.Blue);
					case RGBValueFormat.Float32: return new Colour(xmlParams.Red, xmlParams.Green, xmlParams.Blue);
				}
			}
			catch(ArgumentException aex)
			{
				// ArgumentOutOfRangeException derives from ArgumentException, so a channel out of
				// range is also wrapped with this Format message.
				throw new ArgumentException("Could not create a colour from the passed XML parameters. Verify that the Format value is valid.", aex);
			}
			catch(Exception ex)
			{
				throw new ArgumentException("Could not create a colour from the passed XML parameters.", ex);
			}
			
			// Reached only if the switch matches no case, which none of the three defined formats
			// allows.
			throw new ArgumentException("An unexpected result occurred attempting to create a colour. Please verify that the XML definition conforms to the required specifications.");
		}
	}

	public class GradientColour : Colour, System.IComparable
	{
		protected int _Position;


		public int Position
		{
			get
			{
				return _Position;
			}
			set
			{
				// Both ends are inclusive, so 1 and 65536 are accepted while 0 and 65537 throw.
				if(value < 1 || value > 65536)
				{
					throw new System.ArgumentOutOfRangeException("The position for a gradient colour must be between 1 and 65536.");
				}
				_Position = value;
			}
		}

		public GradientColour() : base()
		{
			_Position = 1;
		}

		#region IComparable Members

		/// <summary>
		/// Orders two gradient colours by Position alone, ignoring their channel values.
		/// </summary>
		public int CompareTo(object obj)
		{
			if(obj is GradientColour)
			{
				GradientColour other = (GradientColour)obj;
				return this.Position.CompareTo(other.Position);
			}
			else
				return this.Position.CompareTo(obj.ToString());
		}

		#endregion

		public static GradientColour FromXMLParameters(GradientColourXMLParameters xmlParams)
		{
			// Starts at position 1 with black channels; each case overwrites all four values
			// before returning.
			GradientColour newColour = new GradientColour();
			try
			{
				switch(RGBValueFormatFromString(xmlParams.ColourParameters.Format))
				{
					case RGBValueFormat.Byte8:
						Colour c8 = Colour.From8BitRGB((int)xmlParams.ColourParameters.Red, (int)xmlParams.ColourParameters.Green, (int)xmlParams.ColourParameters.Blue);
						newColour.Red = c8.Red;
						newColour.Green = c8.Green;
						newColour.Blue = c8.Blue;
						// Position is assigned last, so an invalid position throws after the
						// channels are set and is wrapped by the ArgumentException catch below.
						newColour.Position = xmlParams.Position;
						return newColour;
					case RGBValueFormat.UInt16:
						Colour c16 = Colour.From16BitRGB((int)xmlParams.ColourParameters.Red, (int)xmlParams.ColourParameters.Green, (int)xmlParams.ColourParameters.Blue);
						newColour.Red = c16.Red;
						newColour.Green = c16.Green;
						newColour.Blue = c16.Blue;
						newColour.Position = xmlParams.Position;
						return newColour;
					case RGBValueFormat.Float32:
						newColour.Red = xmlParams.ColourParameters.Red;
						newColour.Green = xmlParams.ColourParameters.Green;
						newColour.Blue = xmlParams.ColourParameters.Blue;
						newColour.Position = xmlParams.Position;
						return newColour;
				}
			}
			catch(ArgumentException aex)
			{
				throw new ArgumentException("Could not create a gradient colour from the passed XML parameters. Verify that the Format value is valid.", aex);
			}
			catch(Exception ex)
			{
				throw new ArgumentException("Could not create a gradient colour from the passed XML parameters.", ex);
			}
			
			throw new ArgumentException("An unexpected result occurred attempting to create a gradient colour. Please verify that the XML definition conforms to the required specifications.");
		}
	}
}
