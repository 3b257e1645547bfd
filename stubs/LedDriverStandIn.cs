// Stand-in for the LED drivers behind the communication layer, not the real device or bus:
// each node's memory banks are held in memory, a bank never written reads as zeros, and a
// write to a bank that is not unlocked is refused.
using System;
using System.Collections.Generic;
using System.Linq;
using CommLayer;
using CommLayerInterface;
using NetworkLayout;

namespace Stubs
{
    public class LedDriverStandIn : ICommunicationManager
    {
        private const int BANK_SIZE = 256;

        private readonly Dictionary<(int, ushort), byte[]> _banks = new Dictionary<(int, ushort), byte[]>();
        private readonly HashSet<(int, ushort)> _unlocked = new HashSet<(int, ushort)>();

        public CommunicationMessage ReadMemoryBank(NetworkNode node, ushort bank, byte address, byte length)
        {
            return new CommunicationMessage(GetBank(node, bank).Skip(address).Take(length).ToArray());
        }

        public void WriteMemoryBank(NetworkNode node, ushort bank, byte address, byte[] data)
        {
            if (!_unlocked.Contains((node.Address, bank)))
            {
                throw new InvalidOperationException($"Memory bank 0x{bank:X4} is locked.");
            }

            Array.Copy(data, 0, GetBank(node, bank), address, data.Length);
        }

        public void UnlockMemoryBank(NetworkNode node, ushort bank)
        {
            _unlocked.Add((node.Address, bank));
        }

        public void LockMemoryBank(NetworkNode node, ushort bank)
        {
            _unlocked.Remove((node.Address, bank));
        }

        private byte[] GetBank(NetworkNode node, ushort bank)
        {
            if (!_banks.TryGetValue((node.Address, bank), out var data))
            {
                data = new byte[BANK_SIZE];
                _banks.Add((node.Address, bank), data);
            }

            return data;
        }
    }
}
