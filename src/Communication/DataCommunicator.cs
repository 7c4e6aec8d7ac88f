using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BeldaRix.DataTypes;

namespace BeldaRix.Communication
{
    public class DataCommunicator : IRawDataObserver, IBaseObserver<RawDataPacket>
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
            return _receivedData.Count;
        }

        public byte[] GetReceivedBytes()
        {
            byte[] bytes = _receivedData.ToArray();
            _receivedData.Clear();
            return bytes;
        }

        public void NewData(RawDataPacket value)
        {
            if (!value.isTx)
            {
                foreach (byte b in value.bytes)
                    _receivedData.Enqueue(b);
            }
        }
    }
}
