using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BeldaRix.DataTypes;

namespace BeldaRix.Communication
{
    public class DataCommunicator : IRawDataObserver, IBaseObserver<RawDataPacket>, IDisposable
    {
        private Port _port;
        private Queue<byte> _receivedData = new Queue<byte>();

        public DataCommunicator(Port port)
        {
            _port = port;
            _port.Assign(this);
        }

        ~DataCommunicator()
        {
            _port.Remove(this);
        }

        /// <summary>
        /// Unhooks from the port, which otherwise keeps this object, and so its finalizer, alive.
        /// </summary>
        public void Dispose()
        {
            _port.Remove(this);
        }

        public void Send(String data)
        {
            Send(Encoding.ASCII.GetBytes(data));
        }

        public void Send(byte[] data)
        {
            _port.Send(data);
        }

        public int GetByteCount()
        {
            lock (_receivedData) return _receivedData.Count;
        }

        /// <summary>
        /// The port's receive thread fills the queue, so it is only touched under its lock.
        /// </summary>
        public byte[] GetReceivedBytes()
        {
            lock (_receivedData)
            {
                byte[] bytes = _receivedData.ToArray();
                _receivedData.Clear();
                return bytes;
            }
        }

        public void NewData(RawDataPacket value)
        {
            if (!value.isTx)
            {
                lock (_receivedData)
                    foreach (byte b in value.bytes)
                        _receivedData.Enqueue(b);
            }
        }
    }
}
