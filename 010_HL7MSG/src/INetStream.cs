namespace HL7MSG
{
    /// <summary>
    /// Class INetStream
    /// </summary>
    public interface INetStream
    {
        /// <summary>
        /// Same shape as a stream read: fills buffer from pos with at most len bytes and returns
        /// the count.
        /// </summary>
        int Read(byte[] buffer, int pos, int len);
    }
}
