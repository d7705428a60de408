/*
 * Holds tinting colours and colour gradients in two separate tables keyed by name, so a colour and
 * a gradient may share the same name without clashing.
 */
using System;
using System.Collections;

namespace GarvoVo.DaVinci
{
	/// <summary>
	/// The tinting colours and colour gradients, each found by its name.
	/// </summary>
	public class TMSBColourConfiguration
	{
		protected Hashtable _TintingColours = new Hashtable();
		protected Hashtable _Gradients = new Hashtable();

		public void AddTintingColour(TintingColour colour)
		{
			// Indexer assignment replaces any colour already stored under the same name, so the
			// last one added wins.
			_TintingColours[colour.TintingColourName] = colour;
		}

		public void AddColourGradient(ColourGradient gradient)
		{
			_Gradients[gradient.GradientName] = gradient;
		}

		public bool ContainsTintingColour(string name)
		{
			return _TintingColours.Contains(name);
		}

		public bool ContainsGradient(string name)
		{
			return _Gradients.Contains(name);
		}

		public TintingColour GetTintingColour(string name)
		{
			// Checked first so that an unknown name raises an ArgumentException naming it, rather
			// than yielding null from the table.
			if (!ContainsTintingColour(name))
			{
				throw new ArgumentException("The colour configuration does not contain a tinting colour named '" + name + "'.");
			}
			return (TintingColour)_TintingColours[name];
		}

		public ColourGradient GetGradient(string name)
		{
			if (!ContainsGradient(name))
			{
				throw new ArgumentException("The colour configuration does not contain a gradient named '" + name + "'.");
			}
			return (ColourGradient)_Gradients[name];
		}
	}
}
