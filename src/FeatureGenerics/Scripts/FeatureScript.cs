using System;
using System.Collections.Generic;
using System.Data;
using CommLayer;
using CommLayerInterface;
using NetworkLayout;
using Utility.Types;

namespace FeatureGenerics.Scripts
{
    /// <summary>
    /// Reads and writes the memory banks of one feature on a driver
    /// </summary>
    public abstract class FeatureScript
    {
        private readonly ICommunicationManager _communicationManager;
        private readonly CancellationToken _cancellationToken;

        protected FeatureScript(ICommunicationManager communicationManager, CancellationToken cancellationToken)
        {
            _communicationManager = communicationManager;
            _cancellationToken = cancellationToken;
        }

        /// <summary>
        /// Raised with the feature name given to <see cref="QueueAction"/> when an item has been read
        /// </summary>
        public event Action<string> FeatureDataReceived;

        /// <summary>
        /// The tables of the values read, by item name
        /// </summary>
        public Dictionary<string, DataTable> FeatureData { get; } = new Dictionary<string, DataTable>();

        public DataTable GetData(string itemName)
        {
            return FeatureData[itemName];
        }

        public abstract List<ushort> UsedMemoryBanks();

        /// <summary>
        /// Runs an action on the driver, unless cancelled, and tells when it has read an item
        /// </summary>
        protected void QueueAction(Action action, string featureName, ReadWriteStatus status, NetworkNode node)
        {
            if (_cancellationToken != null && _cancellationToken.IsCancellationRequested)
            {
                return;
            }

            action();
            if (status == ReadWriteStatus.Reading)
            {
                FeatureDataReceived?.Invoke(featureName);
            }
        }

        protected void ReadMemoryBank(ushort bank, byte address, byte length, Action<CommunicationMessage> handler,
            NetworkNode node)
        {
            handler(_communicationManager.ReadMemoryBank(node, bank, address, length));
        }

        protected void WriteMemoryBank(ushort bank, byte address, byte[] data, NetworkNode node)
        {
            _communicationManager.WriteMemoryBank(node, bank, address, data);
        }

        protected void UnlockMemoryBank(ushort bank, NetworkNode node)
        {
            _communicationManager.UnlockMemoryBank(node, bank);
        }

        protected void LockMemoryBank(ushort bank, NetworkNode node)
        {
            _communicationManager.LockMemoryBank(node, bank);
        }
    }
}
