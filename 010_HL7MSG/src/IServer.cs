namespace HL7MSG
{
    /// <summary>
    /// Class implements server that opens connection with client and sends messages
    /// </summary>
    internal interface IServer
    {
        /// <summary>
        /// Timeouts are applied to the connections that are accepted.
        /// </summary>
        void StartListening(int SendTimeout, int ReceiveTimeout);
        void StopListening();
        /// <summary>
        /// Wait for connection from client
        /// </summary>
        /// <returns>client connection</returns>
        IServerConnection WaitForConnection();
    }
}
