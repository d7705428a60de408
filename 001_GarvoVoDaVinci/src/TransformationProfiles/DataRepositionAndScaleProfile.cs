/*
 * Bounds a DaVinci script expression by wrapping it in a clipdata call with a lower bound, an
 * upper bound or both, chosen by two flags. With neither flag set, the expression is returned
 * unchanged.
 */
using System.Text;
using GarvoVo.Utility;

namespace GarvoVo.DaVinci.TransformationProfiles
{
	public class DataRepositionAndScaleProfile : TransformationProfile
	{
		protected bool _SetOutputLowerBound;
		protected bool _SetOutputUpperBound;
		protected float _OutputLowerBound;
		protected float _OutputUpperBound;

		public bool SetOutputLowerBound
		{
			get { return _SetOutputLowerBound; }
			set { _SetOutputLowerBound = value; }
		}
		public bool SetOutputUpperBound
		{
			get { return _SetOutputUpperBound; }
			set { _SetOutputUpperBound = value; }
		}
		public float OutputLowerBound
		{
			get { return _OutputLowerBound; }
			set { _OutputLowerBound = value; }
		}
		public float OutputUpperBound
		{
			get { return _OutputUpperBound; }
			set { _OutputUpperBound = value; }
		}

		/// <summary>
		/// Both flags start off, so a new profile leaves expressions as they are. The 0 and 1
		/// bounds take effect only once their flags are set.
		/// </summary>
		public DataRepositionAndScaleProfile()
		{
			SetOutputLowerBound = false;
			SetOutputUpperBound = false;
			OutputUpperBound = 1.0f;
			OutputLowerBound = 0.0f;
		}

		public override string WrapScriptObjectInTransformationCode(string scriptObject)
		{
			if (!SetOutputLowerBound && !SetOutputUpperBound)
			{
				return scriptObject;
			}
			else
			{
				StringBuilder sb = new StringBuilder();

				sb.Append("clipdata(");
				sb.Append(scriptObject);

				// Each bound is appended as a named argument only if its flag is on, lower first;
				// with only the upper flag, x becomes clipdata(x, ubound = …) with no lbound.
				if (SetOutputLowerBound)
				{
					sb.Append(", lbound = ");
					sb.Append(FormatConverter.FloatToString(OutputLowerBound));
				}
				if (SetOutputUpperBound)
				{
					sb.Append(", ubound = ");
					sb.Append(FormatConverter.FloatToString(OutputUpperBound));
				}

				sb.Append(")");

				return sb.ToString();
			}
		}
		public override string GetProfileTypeName()
		{
			return "Data Reposition And Scale";
		}
	}
}
