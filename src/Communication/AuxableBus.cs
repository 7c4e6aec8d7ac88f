/*
 * Abstract base that AuxBus and BackOfHcBus extend: it takes raw port chunks through NewData,
 * sends AuxPackets, and keeps observers through Assign and Remove.
 */
using System;
using BeldaRix.DataTypes;

namespace BeldaRix.Communication
{
    public abstract class AuxableBus : IBus<AuxPacket, IAuxObserver>, IObservable<IAuxObserver>, IRawDataObserver, IBaseObserver<RawDataPacket>
    {
        public abstract void Assign(IAuxObserver o);
        public abstract void NewData(RawDataPacket value);
        public abstract void Remove(IAuxObserver o);
        public abstract void Send(AuxPacket packet);
    }
}
