using System;

namespace GarvoVo.DaVinci
{
	/// <summary>
	/// The base of every transformation profile: a named transformation that wraps a script
	/// object in the DaVinci code that transforms it. The base profile leaves the object as it is.
	/// </summary>
	public class TransformationProfile : IComparable
	{
		protected string _Name;
		protected string _Description;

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

		public TransformationProfile()
		{
			_Name = "";
			_Description = "";
		}

		public virtual string WrapScriptObjectInTransformationCode(string scriptObject)
		{
			return scriptObject;
		}

		public virtual string GetProfileTypeName()
		{
			return "Transformation Profile Collection";
		}

		/// <summary>
		/// Profiles sort by name.
		/// </summary>
		public int CompareTo(object obj)
		{
			return string.Compare(Name, ((TransformationProfile)obj).Name, StringComparison.Ordinal);
		}
	}
}
