namespace GarvoVo.DaVinci.GUI
{
	/// <summary>
	/// One queued directory, shown as a row of the queue grid. Items raise no change
	/// notifications; the grid repaints on a timer instead.
	/// </summary>
	public class ProcessableItem
	{
		protected int _Position;
		protected string _Name;
		protected ProcessableItemStatus _Status;
		protected string _Information;
		protected string _DefaultInformation;
		protected int _SuccessCount;
		protected int _FailureCount;

		public ProcessableItem(string name, ProcessableItemStatus status, string information)
		{
			_Name = name;
			_Status = status;
			_Information = information;
			_DefaultInformation = "";
		}

		/// <summary>
		/// The 1-based place of the item in its collection, kept up to date by the collection.
		/// </summary>
		public int Position
		{
			get { return _Position; }
			internal set { _Position = value; }
		}

		public string Name
		{
			get { return _Name; }
		}

		public ProcessableItemStatus Status
		{
			get { return _Status; }
			set { _Status = value; }
		}

		/// <summary>
		/// The information text, or the default information while no text is set.
		/// </summary>
		public string Information
		{
			get
			{
				if (_Information == null || _Information == "")
				{
					return _DefaultInformation;
				}
				return _Information;
			}
			set { _Information = value; }
		}

		public int SuccessCount
		{
			get { return _SuccessCount; }
			set { _SuccessCount = value; }
		}

		public int FailureCount
		{
			get { return _FailureCount; }
			set { _FailureCount = value; }
		}

		/// <summary>
		/// Sets the text shown as Information while no information text is set.
		/// </summary>
		public void SetDefaultInformation(string defaultInformation)
		{
			_DefaultInformation = defaultInformation;
		}
	}
}
