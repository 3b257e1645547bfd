/*
 * Tells QueueAction whether to raise FeatureDataReceived. Only Reading does.
 */
namespace Utility.Types
{
    public enum ReadWriteStatus
    {
        Reading,
        Writing
    }
}
