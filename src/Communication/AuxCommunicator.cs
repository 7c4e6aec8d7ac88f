using System;
using System.Collections.Generic;
using BeldaRix.DataTypes;

namespace BeldaRix.Communication
{
    public class AuxCommunicator : IAuxObserver, IBaseObserver<AuxPacket>, IDisposable
    {
        private AuxableBus _bus;
        private Queue<AuxPacket> _receivedPackets = new Queue<AuxPacket>();
        /// <summary>
        /// Subscribes to the bus on creation; Dispose unsubscribes, and so does the finalizer once
        /// the bus, which holds this object, is gone too.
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

        public void Dispose()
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
            lock (_receivedPackets) _receivedPackets.Clear();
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
        /// Only received packets are queued, so the echo of our own send is ignored. The bus
        /// delivers on the port's thread, so the queue is only touched under its lock.
        /// </summary>
        public void NewData(AuxPacket value)
        {
            if (!value.isTx)
                lock (_receivedPackets) _receivedPackets.Enqueue(value);
        }

        private bool _HasResponse(AuxPacket packet, ref AuxPacket resp)
        {
            // Non-matching packets are discarded as they are checked; any exception while
            // dequeuing is swallowed and the loop continues.
            while (_receivedPackets.Count > 0)
            {
                try
                {
                    AuxPacket p;
                    lock (_receivedPackets) p = _receivedPackets.Dequeue();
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
