using CommLayer;
using NetworkLayout;

namespace CommLayerInterface
{
    /// <summary>
    /// Access to the memory banks of the drivers on the bus
    /// </summary>
    public interface ICommunicationManager
    {
        CommunicationMessage ReadMemoryBank(NetworkNode node, ushort bank, byte address, byte length);

        void WriteMemoryBank(NetworkNode node, ushort bank, byte address, byte[] data);

        void UnlockMemoryBank(NetworkNode node, ushort bank);

        void LockMemoryBank(NetworkNode node, ushort bank);
    }
}
