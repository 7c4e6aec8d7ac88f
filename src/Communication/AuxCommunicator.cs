using System;
using System.Collections.Generic;
using BeldaRix.DataTypes;

namespace BeldaRix.Communication
{
    public class AuxCommunicator : IAuxObserver, IBaseObserver<AuxPacket>
    {
        private AuxableBus _bus;
        private Queue<AuxPacket> _receivedPackets = new Queue<AuxPacket>();
        /// <summary>
        /// Subscribes to the bus on creation; the finalizer unsubscribes.
        /// </summary>
        public AuxCommunicator(AuxableBus bus)
        {
            _bus = bus;
            _bus.Assign(this);
        }

        ~AuxCommunicator()
        {
            _bus.Remove(this);
        }

        public void Send(AuxPacket packet)
        {
            _bus.Send(packet);
        }

        /// <summary>
        /// Builds a command packet with this program as NEX_REMOTE.
        /// </summary>
        public void Send(AuxDevice dst, AuxCommand cmd, AuxData data)
        {
            Send(new AuxPacket(AuxDevices.NEX_REMOTE, dst, cmd, data, true, true));
        }

        //Only works with response commands
        public Optional<AuxPacket> GetResponse(AuxPacket packet, TimeSpan waitTime)
        {
            DateTime timeout = DateTime.Now + waitTime;
            _receivedPackets.Clear();
            Send(packet);
            while (DateTime.Now < timeout)
            {
                AuxPacket resp = null;
                if (_HasResponse(packet, ref resp))
                    return Optional<AuxPacket>.GetValid(resp);
            }
            return Optional<AuxPacket>.GetInvalid("no response detected");
        }

        /// <summary>
        /// Only received packets are queued, so the echo of our own send is ignored.
        /// </summary>
        public void NewData(AuxPacket value)
        {
            if (!value.isTx)
                _receivedPackets.Enqueue(value);
        }

        private bool _HasResponse(AuxPacket packet, ref AuxPacket resp)
        {
            // Non-matching packets are discarded as they are checked; any exception while
            // dequeuing is swallowed and the loop continues.
            while (_receivedPackets.Count > 0)
            {
                try
                {
                    AuxPacket p = _receivedPackets.Dequeue();
                    if (p != null
                        && (p.source) == (packet.destination)
                        && (p.destination) == (packet.source)
                        && (packet.command) == (p.command))
                    {
                        resp = p;
                        return true;
                    }

                }
                catch
                {
                }
            }
            return false;
        }    
    }
}
