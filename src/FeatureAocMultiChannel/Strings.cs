/*
 * Holds the English texts of the AOC multi-channel feature. The view model tests compare the
 * Currents status message with the range and sum messages here, by value.
 */
namespace FeatureAocMultiChannel
{
    /// <summary>
    /// Texts of the AOC multi-channel feature
    /// </summary>
    public static class Strings
    {
        public const string ThisIsNotTheRightModelData = "This is not the data of an AOC multi-channel model.";
        public const string NumberOfActiveChannelsOutOfRange = "The number of active channels is outside 1..the number of channels.";
        public const string SumOfCurrentsAboveMaximum = "The sum of the active channels' currents is above its maximum.";
        public const string SumOfCurrentsBelowMinimum = "The sum of the active channels' currents is below its minimum.";
        public const string ChannelCurrent = "Channel current";
    }
}
