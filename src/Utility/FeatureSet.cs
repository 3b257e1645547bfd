namespace Utility
{
    /// <summary>
    /// The features known to the tool
    /// </summary>
    public static class FeatureSet
    {
        public static AocMultiChannelFeature AocMultiChannel { get; } = new AocMultiChannelFeature();
    }
}
