namespace CommLayer
{
    /// <summary>
    /// An answer of a driver on the bus
    /// </summary>
    public class CommunicationMessage
    {
        public CommunicationMessage(byte[] data)
        {
            Data = data;
        }

        public byte[] Data { get; }
    }
}
