namespace HL7MSG
{
    /// <summary>
    /// Class provides a generic interface for classes that implements a separate threads
    /// </summary>
    interface IThreadInterface
    {
        /// <summary>
        /// Start execution of the thread
        /// </summary>
        void Start();
        /// <summary>
        /// Stop exection of the thread
        /// </summary>
        void Stop();
        /// <summary>
        /// Pause execution of the thread
        /// </summary>
        void Pause();
        /// <summary>
        /// Resume execution of the thread
        /// </summary>
        void Resume();
    }
}
