using System;

namespace GarvoVo.DaVinci
{
	/// <summary>
	/// Class used to pass argument data for NameRelatedValueChangedHandler delegate.
	/// </summary>
	public class NameRelatedValueChangedArgs : EventArgs
	{
		/// <summary>
		/// Constructor with arguments to assign values to public members
		/// </summary>
		/// <param name="name">String value to set the value of the Name member</param>
		/// <param name="newValue">String value to set the value of the NewValue member</param>
		/// <param name="originalValue">String value to set the value of the OriginalValue member</param>
		public NameRelatedValueChangedArgs() : this("", "", "") { }

		public NameRelatedValueChangedArgs(string name, string newValue, string originalValue) : base()
		{
			// Arguments are stored exactly as given, with no null check and no comparison, so a
			// handler can receive null strings.
			Name = name;
			// NewValue is not compared with OriginalValue, so a handler can receive a NewValue
			// identical to OriginalValue and should not assume that anything actually changed.
			NewValue = newValue;
			OriginalValue = originalValue;
		}

		/// <summary>
		/// String containing the name identifying the changed value
		/// </summary>
		public string Name;

		/// <summary>
		/// String containing the new value of the Name member
		/// </summary>
		public string NewValue;

		/// <summary>
		/// String containing the original value of the Name member
		/// </summary>
		public string OriginalValue;
	}

	/// <summary>
	/// Delegate fired when a NameRelatedValue object is updated
	/// </summary>
	/// <param name="sender">Object that fired the event</param>
	/// <param name="e">NameRelatedValueChangedArgs object containing the relevant data for the event</param>
	public delegate void NameRelatedValueChangedHandler(object sender, NameRelatedValueChangedArgs e);
}
