namespace NetworkLayout
{
    /// <summary>
    /// A driver on the bus, known by its address
    /// </summary>
    public class NetworkNode
    {
        public NetworkNode(int address)
        {
            Address = address;
        }

        public int Address { get; }
    }
}
