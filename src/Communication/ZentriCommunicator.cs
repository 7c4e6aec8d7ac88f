/*
 * Drives a device behind a Port through a text command set. Each command clears the reply buffer
 * and is sent as ASCII with CR LF. The caller then waits for the '>' prompt to appear in the text
 * gathered from received bytes. As an observer of the port, NewData appends only non-transmitted
 * packets to that buffer, under a lock.
 */
using System;
using BeldaRix.DataTypes;
using System.Text;
using System.Collections.Generic;

namespace BeldaRix.Communication {
    public class ZentriCommunicator : IRawDataObserver, IDisposable {

        private Port _port;
        private string _resp = "";
        private Queue<byte> _dataResp = new Queue<byte>();
        private object _lock = new object();

        public ZentriCommunicator(Port port) {
            _port = port;
            _port.Assign(this);
        }

        /// <summary>
        /// The port holds this object, so the finalizer runs only once the port is gone too;
        /// Dispose unhooks from the port at once.
        /// </summary>
        ~ZentriCommunicator() {
            _port.Remove(this);
        }

        public void Dispose() {
            _port.Remove(this);
        }

        public void NewData(RawDataPacket value) {
            lock (_lock) if (!value.isTx) _resp += Encoding.Default.GetString(value.bytes);
        }

        public void Set(string str) {
            _SendCommand("set " + str);
        }

        public void Save() {
            _SendCommand("save");
        }

        public void Reboot() {
            _SendCommand("reboot");
        }

        public void FactoryReset() {
            // Factory reset needs command mode and the wlan.mac value, which is sent back as the
            // argument. It then waits up to 4 s for the prompt.
            bool entered = EnterCommandMode();
            if (entered) {
                var resp = Get("wlan.mac");
                if (resp.Item1) {
                    _SendCommand("factory_reset " + resp.Item2);
                    _SearchUntil(">", new TimeSpan(0,0,0,4));
                }
            }
        }

        public Tuple<bool,string> Get(string str) {
            _SendCommand("get " + str);
            if (_SearchUntil(">", new TimeSpan(0, 0, 0, 0, 100))) {
                // The reply is split on line feeds, and the second line, with CR stripped, is
                // taken as the value; the first line is discarded.
                string[] items = _resp.Split(new char[] { '\n' });
                string val = items[1].Replace("\n", "").Replace("\r", "");
                return new Tuple<bool, string>(true, val);
            }
            return new Tuple<bool, string>(false, null);
        }

        public bool EnterCommandMode() {
            _SendCommand("$$$");
            return _SearchUntil(">", new TimeSpan(0, 0, 0, 10));
        }

        private void _SendCommand(string command) {
            lock (_lock) _resp = "";
            _port.Send(Encoding.ASCII.GetBytes(command + "\r\n"));
        }

        private bool _SearchUntil(string expectedResponse, TimeSpan timeOut) {
            DateTime to = DateTime.Now + timeOut;
            // Spins without sleeping until the text appears or the time runs out.
            while (DateTime.Now < to) {
                if (_resp.Contains(expectedResponse)) {
                    return true;
                }
            }
            return false;
        }

    }
}
