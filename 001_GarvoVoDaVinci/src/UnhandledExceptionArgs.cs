using System;
using GarvoVo.DaVinci;

namespace GarvoVo.DaVinci
{
	/// <summary>
	/// This class contains parameters that are passed to delegates that
	/// receive notifications in response to unhandled exceptions.
	/// </summary>
    public class UnhandledExceptionArgs : ThreadedEventArgs
    {
		/// <summary>
		/// This field stores the
		/// value of the <see cref="P:GarvoVo.DaVinci.UnhandledExceptionArgs.Exception"/> property.
		/// </summary>
        protected Exception _Exception;
		/// <summary>
		/// This property is used to specify the
		/// <see cref="T:Exception"/> that was raised.
		/// </summary>
        public Exception Exception
        {
            // May be null if the caller passed null; handlers should not assume an exception is
            // present.
            get { return _Exception; }
        }

		/// <summary>
		/// This method initializes a new instance of the
		/// <see cref="T:GarvoVo.DaVinci.UnhandledExceptionArgs"/> class.
		/// </summary>
		/// <param name="engineNumber">The engine number of the thread calling the event.</param>
		/// <param name="globalThreadNumber">The global thread number of the thread calling the event.</param>
		/// <param name="ex">The <see cref="P:GarvoVo.DaVinci.UnhandledExceptionArgs.Exception"/> that caused the event.</param>
        public UnhandledExceptionArgs(int engineNumber, int globalThreadNumber, Exception ex)
            : base(engineNumber, globalThreadNumber)
        {
            // The exception is kept as is, so its stack trace and inner exceptions stay available
            // to the handler.
            _Exception = ex;
        }
    }
}
