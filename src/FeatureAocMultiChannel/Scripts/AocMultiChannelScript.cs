/*
 * Keeps result tables for an enabled flag, an active-channel count and a list of channel currents,
 * and turns each public read or write request into a queued action that a version-specific
 * subclass carries out against a node. Each public method first empties the tables it will fill.
 * It then hands a lambda over the matching abstract step to QueueAction, under a feature key and a
 * Reading or Writing status. The subclass's handlers add rows to those same tables, so each
 * request starts from empty tables.
 */
using System.Data;
using CommLayer;
using CommLayerInterface;
using NetworkLayout;
using FeatureGenerics.Scripts;
using Utility;
using Utility.Types;

namespace FeatureAocMultiChannel
{
    public abstract class AocMultiChannelScript : FeatureScript
    {

        #region Abstract methods

        protected abstract void ReadEnabledData(NetworkNode node);

        protected abstract void WriteEnabledData(bool enabled, NetworkNode node);

        protected abstract void ReadValuesData(NetworkNode node);

        protected abstract void WriteValuesData(byte[] values, NetworkNode node);

        #endregion

        #region Handlers

        protected abstract void HandleEnabledData(CommunicationMessage message);

        protected abstract void HandleValuesData(CommunicationMessage message);

        #endregion

        /// <summary>
        /// Passes null as the second base argument and registers three single-column tables. Each
        /// table is stored under the same key as its table name. The Channels table's one column is
        /// named Current, so each of its rows holds one channel's current.
        /// </summary>
        protected AocMultiChannelScript(ICommunicationManager commManager)
            : base(commManager, null)
        {
            var enabled = new DataTable(FeatureSet.AocMultiChannel.Enabled);
            enabled.Columns.Add(FeatureSet.AocMultiChannel.Enabled, typeof(bool));
            FeatureData.Add(FeatureSet.AocMultiChannel.Enabled, enabled);

            var numberOfChannels = new DataTable(FeatureSet.AocMultiChannel.NumberOfActiveChannels);
            numberOfChannels.Columns.Add(FeatureSet.AocMultiChannel.NumberOfActiveChannels, typeof(int));
            FeatureData.Add(FeatureSet.AocMultiChannel.NumberOfActiveChannels, numberOfChannels);

            var current = new DataTable(FeatureSet.AocMultiChannel.Channels);
            current.Columns.Add(FeatureSet.AocMultiChannel.Current, typeof(int));
            FeatureData.Add(FeatureSet.AocMultiChannel.Channels, current);
        }

        public void ReadEnabled(NetworkNode node)
        {
            FeatureData[FeatureSet.AocMultiChannel.Enabled].Clear();
            // The lambda captures node, so the step runs against this node whenever the queued
            // action is executed.
            QueueAction(() => { ReadEnabledData(node); }, FeatureSet.AocMultiChannel.Enabled, ReadWriteStatus.Reading, node);
        }

        public void WriteEnabled(bool enabled, NetworkNode node)
        {
            FeatureData[FeatureSet.AocMultiChannel.Enabled].Clear();
            QueueAction(() => { WriteEnabledData(enabled, node); }, FeatureSet.AocMultiChannel.Enabled, ReadWriteStatus.Writing, node);
        }

        public void ReadValues(NetworkNode node)
        {
            FeatureData[FeatureSet.AocMultiChannel.NumberOfActiveChannels].Clear();
            FeatureData[FeatureSet.AocMultiChannel.Channels].Clear();
            // Queued under the Values key, while the two tables it empties are stored under
            // NumberOfActiveChannels and Channels.
            QueueAction(() => { ReadValuesData(node); }, FeatureSet.AocMultiChannel.Values, ReadWriteStatus.Reading, node);
        }

        public void WriteValues(byte[] values, NetworkNode node)
        {
            FeatureData[FeatureSet.AocMultiChannel.NumberOfActiveChannels].Clear();
            FeatureData[FeatureSet.AocMultiChannel.Channels].Clear();
            QueueAction(() => { WriteValuesData(values, node); }, FeatureSet.AocMultiChannel.Values, ReadWriteStatus.Writing, node);
        }
    }
}
