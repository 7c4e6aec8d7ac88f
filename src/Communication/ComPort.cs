/*
 * Adapts a System.IO.Ports.SerialPort to the Port base class. It passes received bytes and each
 * buffer sent while open to observers as RawDataPacket objects, flagged as received or
 * transmitted. Incoming bytes arrive through the serial DataReceived event or, under Mono, through
 * a polling thread started by Open.
 */
using System;
using System.IO.Ports;
using System.Threading;
using BeldaRix.DataTypes;

namespace BeldaRix.Communication {

    public class ComPort : Port {

        private SerialPort _port;

        public ComPort(string name, int baudrate) : base (PortConfiguration.TYPE.SERIAL , name, baudrate) {
            _port = new SerialPort(this.name, baudrate);
            _port.DataReceived += new SerialDataReceivedEventHandler(_DataReceivedEvent);
        }

        public override bool Open() {
            try {
                _port.Open();
                isOpen = true;
                // Mono never raises DataReceived, so there a thread hands waiting bytes on instead.
                if (Type.GetType("Mono.Runtime") != null) new Thread(_MonoReceiveThread) { IsBackground = true }.Start();
                // Notify observers of open
                NotifyPortOpened();
                return true;
            }
            catch {
                return false;
            }

        }

        public override bool Close() {
            // Closing runs on its own thread and is given 100 ms. The port is then reported closed
            // and true is returned whether or not the close finished.
            new Thread(_PortCloseThread).Start();
            Thread.Sleep(100);
            isOpen = false;
            NotifyPortClosed();
            return true;
        }

        public override bool Send(byte[] data) {
            if (isOpen) {
                try {
                    // Observers see outgoing bytes before the write. If anything here throws, the
                    // port is closed and false is returned.
                    NotifyNewData(new RawDataPacket(data,true));
                    _port.Write(data, 0, data.Length);
                    return true;
                }
                catch {
                    Close();
                    return false;
                }
            }
            return false;
        }

        private void _DataReceivedEvent(object sender, SerialDataReceivedEventArgs e) {
            byte[] _buf = new byte[1000];
            // Reads at most 1000 bytes per event and passes on a copy trimmed to the count
            // actually read.
            int numBytesRead = _port.Read(_buf, 0, 1000);
            byte[] _vals = new byte[numBytesRead];
            Array.Copy(_buf, _vals, numBytesRead);
            if (numBytesRead != 0) NotifyNewData(new RawDataPacket(_vals, false));
        }

        private void _MonoReceiveThread() {
            try {
                // Polls every 5 ms until the port closes; any exception ends the thread quietly.
                while (_port.IsOpen) {
                    if (_port.BytesToRead > 0) _DataReceivedEvent(_port, null);
                    else Thread.Sleep(5);
                }
            }
            catch { }
        }

        private void _PortCloseThread() {
            try {
                _port.Close();
            }
            catch { }
        }

    }
}
