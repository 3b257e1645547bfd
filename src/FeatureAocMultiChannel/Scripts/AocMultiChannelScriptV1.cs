/*
 * Maps the feature onto one memory bank of the node. The enabled flag is one byte at address 4.
 * The channel block starts at address 5 as a count byte followed by six high-byte-first 16-bit
 * values. Writes are wrapped in unlock, write and lock on that bank.
 */
using System.Collections.Generic;
using CommLayer;
using CommLayerInterface;
using NetworkLayout;
using Utility;

namespace FeatureAocMultiChannel
{
    public class AocMultiChannelScriptV1 : AocMultiChannelScript
    {
        private const ushort FEATURE_MB = 0xC103;

        private const byte ENABLED_ADDR = 4;
        private const byte CHANNELS_ADDR_START = 5;
        private const byte NUMBER_MAX_CHANNELS = 6;
        private const int FIRST_BYTE_SHIFT = 8;

        public AocMultiChannelScriptV1(ICommunicationManager commManager)
            : base(commManager)
        {
        }

        public override List<ushort> UsedMemoryBanks()
        {
            return new List<ushort> { FEATURE_MB };
        }

        protected override void ReadEnabledData(NetworkNode node)
        {
            ReadMemoryBank(FEATURE_MB, ENABLED_ADDR, 1, HandleEnabledData, node);
        }

        protected override void WriteEnabledData(bool enabled, NetworkNode node)
        {
            byte[] enabledMask = { (byte)(enabled ? 0x01 : 0x00) };

            UnlockMemoryBank(FEATURE_MB, node);

            WriteMemoryBank(FEATURE_MB, ENABLED_ADDR, enabledMask, node);

            LockMemoryBank(FEATURE_MB, node);
        }

        protected override void ReadValuesData(NetworkNode node)
        {
            // 1 + 6 * 2 = 13 bytes: the count byte plus two bytes for each of the six channels.
            byte numberOfBytes = 1 + NUMBER_MAX_CHANNELS * 2;

            ReadMemoryBank(FEATURE_MB, CHANNELS_ADDR_START, numberOfBytes, HandleValuesData, node);
        }

        protected override void WriteValuesData(byte[] values, NetworkNode node)
        {
            UnlockMemoryBank(FEATURE_MB, node);

            // The caller's bytes are written raw from the start of the channel block, so they need
            // the layout that ReadValuesData reads back.
            WriteMemoryBank(FEATURE_MB,CHANNELS_ADDR_START, values, node);

            LockMemoryBank(FEATURE_MB, node);
        }

        #region Handlers

        protected override void HandleEnabledData(CommunicationMessage message)
        {
            // Only 0x01 counts as enabled; any other byte reads as false.
            bool enabled = (message.Data[0] == 0x01);
            FeatureData[FeatureSet.AocMultiChannel.Enabled].Rows.Add(enabled);
        }

        protected override void HandleValuesData(CommunicationMessage message)
        {
            int numberOfActiveChannels = message.Data[0];
            FeatureData[FeatureSet.AocMultiChannel.NumberOfActiveChannels].Rows.Add(numberOfActiveChannels);

            // Stops before an unpaired trailing byte; a 13-byte reply gives i = 1, 3, ..., 11,
            // which is six values.
            for (int i = 1; i + 1 < message.Data.Length; i += 2)
            {
                // High byte first: bytes 0x01 and 0x2C give 256 + 44 = 300.
                int value = (message.Data[i] << FIRST_BYTE_SHIFT) + message.Data[i + 1];
                FeatureData[FeatureSet.AocMultiChannel.Channels].Rows.Add(value);
            }
        }

        #endregion
    }
}
