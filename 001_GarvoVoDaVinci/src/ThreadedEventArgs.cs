using System;

namespace GarvoVo.DaVinci
{
    /// <summary>
    /// Arguments passed to event handling delegates when the 
    /// event originated from a thread-owning object.
    /// </summary>
    public class ThreadedEventArgs : EventArgs
    {
        /// <summary>
        /// This property stores a value that is used internally to uniquely
        /// identify the engine responsible for this thread.
        /// </summary>
        protected int _EngineNumber;
        /// <summary>
        /// This property gets the value that is used internally to uniquely
        /// identify the engine responsible for this thread.
        /// </summary>
        public int EngineNumber
        {
            // The value is fixed at construction; the args carry no setter, so handlers on any
            // thread read the same number.
            get { return _EngineNumber; }
        }

        /// <summary>
        /// This property stores a value that is used internally to uniquely
        /// identify all threads associated with the current Da Vinci instance,
        /// including the main thread.
        /// </summary>
        protected int _GlobalThreadNumber;
        /// <summary>
        /// This property gets the value that is used internally to uniquely
        /// identify all threads associated with the current Da Vinci instance,
        /// including the main thread.
        /// </summary>
        public int GlobalThreadNumber
        {
            // Unlike EngineNumber, this number also covers the main thread, so it can tell apart
            // threads that share one engine.
            get { return _GlobalThreadNumber; }
        }

        /// <summary>
        /// This method initializes a new instance of the <see cref="T:GarvoVo.DaVinci.ThreadedEventArgs"/> class.
        /// </summary>
        /// <param name="engineNumber">The number of the engine responsible for the process on the emitting thread.</param>
        /// <param name="globalThreadNumber">The number uniquely identifying the emitting thread in all threads from the current Da Vinci instance.</param>
        public ThreadedEventArgs(int engineNumber, int globalThreadNumber)
        {
            // Both numbers are stored as given; no range or uniqueness check is made here.
            _EngineNumber = engineNumber;
            _GlobalThreadNumber = globalThreadNumber;
        }
    }
}
