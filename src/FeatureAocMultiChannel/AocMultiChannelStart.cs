using CommLayerInterface;
using FeatureGenerics.DataHandler;
using NetworkLayout;
using Utility;

namespace FeatureAocMultiChannel
{
    /// <summary>
    /// Creates the AOC multi-channel feature for a driver
    /// </summary>
    public static class AocMultiChannelStart
    {
        private const string READABLE_NAME = "AOC multi-channel";

        /// <summary>
        /// Creates the view model, its data handler and the V1 script
        /// </summary>
        /// <param name="commManager">the communication manager that reaches the driver</param>
        /// <param name="node">the driver</param>
        /// <returns>the data handler, which is also the feature's <see cref="IFileDataHandler"/></returns>
        public static FeatureDataHandlerBase Create(ICommunicationManager commManager, NetworkNode node)
        {
            var viewModel = new AocMultiChannelViewModel(FeatureSet.AocMultiChannel.Id, READABLE_NAME);

            return new AocMultiChannelHandler(viewModel)
            {
                Script = new AocMultiChannelScriptV1(commManager),
                ReadNode = node,
                WriteNode = node
            };
        }
    }
}
