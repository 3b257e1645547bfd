namespace FeatureAocMultiChannel
{
    /// <summary>
    /// Names of the parameters of the AOC multi-channel view model
    /// </summary>
    public static class AocMultiChannelStrings
    {
        /// <summary>
        /// These texts are also the view model's parameter keys and their serialized names.
        /// </summary>
        public const string ViewModelAocChannels = "Channels";
        public const string ViewModelAocChannel = "Channel";
        public const string ViewModelNumberOfActiveChannels = "Number of active channels";
    }
}
