/*
 * Event data that adds a message, exposed read-only, to the engine number and global thread number
 * handled by the base class.
 */
#region Using Directives


#endregion

namespace GarvoVo.DaVinci
{
	/// <summary>
	/// Event data carrying a message about engine management.
	/// </summary>
	public class EngineManagementEventArgs : ThreadedEventArgs
	{
		#region Data Members

		protected string _Message;

		public string Message
		{
			get
			{
				return _Message;
			}
		}

		#endregion

		#region Constructors

		public EngineManagementEventArgs( int engineNumber,
			int globalThreadNumber,
			string message ) : base( engineNumber, globalThreadNumber )
		{
			// The message is stored as given, so a null message stays null.
			_Message = message;
		}

		#endregion
	}
}
