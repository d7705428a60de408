using System;
using System.Collections;
using System.Text;
using GarvoVo.Utility;

namespace GarvoVo.DaVinci
{
	/// <summary>
	/// A named gradient of colours, each at a position from 1 to 65536.
	/// </summary>
	public class ColourGradient
	{
		protected string _GradientName = "";
		protected ArrayList _Colours = new ArrayList();

		public string GradientName
		{
			get { return _GradientName; }
			set { _GradientName = value; }
		}

		public void AddColour(GradientColour colour)
		{
			_Colours.Add(colour);
		}

		/// <summary>
		/// Gets the code that creates the palette object: one column of position (from 0 to 1),
		/// red, green and blue per colour, in order of position.
		/// </summary>
		public string GetCreationScriptCode(string scriptTargetObjectName)
		{
			ArrayList sorted = new ArrayList(_Colours);
			sorted.Sort();
			StringBuilder sb = new StringBuilder(scriptTargetObjectName);
			sb.Append(" = cat(");
			for (int i = 0; i < sorted.Count; i++)
			{
				GradientColour colour = (GradientColour)sorted[i];
				sb.Append(i == 0 ? "{" : ", {");
				sb.Append(FormatConverter.FloatToString((colour.Position - 1) / 65535.0f));
				sb.Append(", " + FormatConverter.FloatToString(colour.Red));
				sb.Append(", " + FormatConverter.FloatToString(colour.Green));
				sb.Append(", " + FormatConverter.FloatToString(colour.Blue) + "}");
			}
			sb.Append(", axis = x)");
			sb.Append(Environment.NewLine);
			return sb.ToString();
		}
	}
}
