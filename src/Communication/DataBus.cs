/*
 * Rebroadcasts every raw chunk from a port to its observers, giving each observer its own
 * DataPacket wrapper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BeldaRix.DataTypes;

namespace BeldaRix.Communication
{
    public class DataBus : IObservable<IDataObserver>, IRawDataObserver, IBaseObserver<RawDataPacket>
    {
        private List<IDataObserver> _observers = new List<IDataObserver>();

        public void Assign(IDataObserver o)
        {
            _observers.Add(o);
        }

        public void Remove(IDataObserver o)
        {
            _observers.Remove(o);
        }

        public void NewData(RawDataPacket value)
        {
            // Looping over a copy lets an observer call Assign or Remove from inside its NewData
            // without breaking the foreach.
            List<IDataObserver> clone = _observers.ToList();
            foreach (IDataObserver o in clone)
                o.NewData(new DataPacket(value.bytes, value.isTx));
        }
    }
}
