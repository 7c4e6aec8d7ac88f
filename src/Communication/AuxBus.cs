using System;
using System.Collections.Generic;
using System.Linq;
using BeldaRix.DataTypes;

namespace BeldaRix.Communication
{
    /// <summary>
    /// Bus that parses full auxiliary frames from the port in both directions.
    /// </summary>
    public class AuxBus : AuxableBus
    {
        private Port _port;
        private List<IAuxObserver> _observers = new List<IAuxObserver>();
        private AuxParser _txParser = new AuxParser();
        private AuxParser _rxParser = new AuxParser();
        private Queue<AuxPacket> _auxMemory = new Queue<AuxPacket>();
        private static readonly TimeSpan DELAY_TIME = new TimeSpan(0, 0, 0, 0, 200);

        /// <summary>
        /// Registers with the port at once, so data may arrive before any observer is assigned.
        /// </summary>
        public AuxBus(Port port)
        {
            _port = port;
            _port.Assign(this);
        }

        public override void Send(AuxPacket packet)
        {
            if (_port.isOpen)
                _port.Send(packet.ToBinary());
        }

        public override void Assign(IAuxObserver o)
        {
            _observers.Add(o);
        }

        public override void Remove(IAuxObserver o)
        {
            _observers.Remove(o);
        }

        /// <summary>
        /// Separate parsers keep sent and received byte streams from interleaving mid-frame; one
        /// chunk can yield several packets.
        /// </summary>
        public override void NewData(RawDataPacket data)
        {
            AuxParser p = data.isTx ? _txParser : _rxParser;
            p.Add(data.bytes);
            while (p.ItemParsed())
            {
                _NotifyObservers(_ToAuxPacket(p.Get(), data.isTx));
            }
        }

        public void Clear()
        {
            _rxParser.Reset();
            _txParser.Reset();
        }

        /// <summary>
        /// Commands are named from the destination's table and responses from the source's table,
        /// since a command belongs to its receiver.
        /// </summary>
        private AuxPacket _ToAuxPacket(RawAuxPacket rawPacket, bool isTx)
        {
            AuxPacket auxPacket;
            AuxDevice src = AuxDevices.Get(rawPacket.source);
            AuxDevice dst = AuxDevices.Get(rawPacket.destination);
            if (_IsCommand(rawPacket))
            {
                AuxCommand c = dst.commands.Get(rawPacket.command);
                AuxData d = new AuxData(src, dst, c, rawPacket.data);
                auxPacket = new AuxPacket(src, dst, c, d, true, isTx);
            }
            else
            {
                AuxCommand c = src.commands.Get(rawPacket.command);
                AuxData d = new AuxData(src, dst, c, rawPacket.data);
                auxPacket = new AuxPacket(src, dst, c, d, false, isTx);
            }
            // Every packet is remembered so _IsCommand can match a later reply with ambiguous
            // direction; entries past the 200 ms that _IsCommand looks back are let go.
            while (_auxMemory.Count > 0 && _auxMemory.Peek().timeStamp < DateTime.Now - DELAY_TIME) _auxMemory.Dequeue();
            _auxMemory.Enqueue(auxPacket);
            return auxPacket;
        }

        //This is a little bit hackey. We can figure out who the command is to from the 
        //command table but we don't know if the command is to the HC or to the raw packet destination. We can deduce
        //this information by remembering the packets transmitted on the bus in the last 200 ms. As we now know the sender of the original
        //command, we know who the command was sent to.
        private bool _IsCommand(RawAuxPacket rawPacket)
        {
            if ((AuxDevices.Get(rawPacket.destination).commands.Has(rawPacket.command)) &&
                (!AuxDevices.Get(rawPacket.source).commands.Has(rawPacket.command)))
            {
                return true;
            }
            else if ((!AuxDevices.Get(rawPacket.destination).commands.Has(rawPacket.command)) && (AuxDevices.Get(rawPacket.source).commands.Has(rawPacket.command)))
            {
                return false;
            }
            else
            {
                // Stale entries older than 200 ms are dropped; entries read before a match are
                // consumed too, and with no recent match the packet is taken as a command.
                while (_auxMemory.Count > 0)
                {
                    AuxPacket p = _auxMemory.Dequeue();

                    if (p.timeStamp < DateTime.Now - DELAY_TIME)
                    {
                        continue;
                    }
                    else
                    {
                        // A reply reverses the original source and destination with the same
                        // command byte.
                        if ((p.command.value == rawPacket.command) && (p.source.value == rawPacket.destination) && (p.destination.value == rawPacket.source))
                        {
                            return false;
                        }
                    }
                }                        
                return true;
            }
        }

        private void _NotifyObservers(AuxPacket p)
        {
            // A copy is iterated so observers can assign or remove themselves during notification.
            List<IAuxObserver> clone = _observers.ToList();
            foreach (IAuxObserver o in clone)
                o.NewData(p);
        }
    }
}
