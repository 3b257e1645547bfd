namespace Utility
{
    /// <summary>
    /// The AOC multi-channel feature with the names of its items, tables and columns
    /// </summary>
    public class AocMultiChannelFeature : Feature
    {
        public AocMultiChannelFeature() : base("AocMultiChannel")
        {
        }

        public string Enabled => "Enabled";

        public string NumberOfActiveChannels => "NumberOfActiveChannels";

        public string Channels => "Channels";

        public string Current => "Current";

        public string Values => "Values";
    }
}
