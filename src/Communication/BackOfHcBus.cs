using System;
using System.Collections.Generic;
using BeldaRix.DataTypes;
using System.Linq;

namespace BeldaRix.Communication
{
    /// <summary>
    /// Bus that passes packets through the hand controller, with a single observer and a fixed
    /// reply length.
    /// </summary>
    public class BackOfHcBus : AuxableBus
    {
        private IAuxObserver _observer;
        private const int EXPECTED_BYTES_RECEIVED = 8;
        private Port _port;
        private AuxPacket _lastPacketSent;
        private AuxParser _txParser = new AuxParser();
        private List<byte> receivedBytes = new List<byte>(); 
        private object _lock = new object(); //Lock is needed because of bug between firmware and PC

        public BackOfHcBus(Port port)
        {
            _port = port;
            _port.Assign(this);
        }

        public override void Send(AuxPacket packet)
        {
            if (_port.isOpen)
            {
                // Locking keeps the remembered request in step with the bytes written.
                lock (_lock)
                {
                    _lastPacketSent = packet;
                    _port.Send(_GetPTBytes(packet));
                }
            }	
        }

        public override void Assign(IAuxObserver o)
        {
            _observer = o;
        }

        public override void Remove(IAuxObserver o)
        {
            _observer = null;
        }

        //Right now this is no longer in AuxBus format, so it will need to be translated
        //For reference, please see AuxBus.cs
        public override void NewData(RawDataPacket data)
        {
            // Bytes that come before any request have nothing to pair with and are not kept.
            if ((_observer != null) && !data.isTx && _lastPacketSent != null)
            {
                receivedBytes.AddRange(data.bytes);

                // A reply is 8 data bytes followed by 0x23, which must end the current chunk;
                // shorter input keeps accumulating, and anything else is dropped.
                if(receivedBytes.Count() == EXPECTED_BYTES_RECEIVED + 1  && data.bytes[data.bytes.Length -1] == 0x23)
                {
                    receivedBytes.RemoveAt(receivedBytes.Count - 1);
                    // The reply is built from the remembered request with source and destination
                    // swapped, because this reply carries no addresses.
                    AuxPacket p = new AuxPacket(_lastPacketSent.destination, _lastPacketSent.source, _lastPacketSent.command, new AuxData(receivedBytes.ToArray()), false, false);
                    receivedBytes.Clear();
                    _observer.NewData(p);
                }
                else if (receivedBytes.Count() > EXPECTED_BYTES_RECEIVED) receivedBytes.Clear();
            }
        }

        public void Clear()
        {
            _txParser.Reset();
        }

        private void _NotifyObservers(AuxPacket p)
        {
            if (_observer != null)
                _observer.NewData(p);
        }

        /// <summary>
        /// Passthrough frame is 0x50, payload length plus one, destination, command, up to three
        /// payload bytes, then 0x08; unused payload bytes stay zero, and more than three payload
        /// bytes overrun the frame.
        /// </summary>
        private byte[] _GetPTBytes(AuxPacket p)
        {
            byte[] bytes = new byte[8];
            bytes[0] = 0x50;
            bytes[1] = (byte)(p.data.bytes.Length + 1);
            bytes[2] = p.destination.value;
            bytes[3] = p.command.value;

            for (int i = 0; i < p.data.bytes.Length; i++)
                bytes[4 + i] = p.data.bytes[i];
            
            bytes[7] = 0x08;
            return bytes;
        }
    } 

}
