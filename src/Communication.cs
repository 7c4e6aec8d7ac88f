/*
 * Connects the program to one byte link at a time (serial, TCP or a simulated source) and passes
 * what crosses it on to listeners. Port keeps two listener lists: raw-data listeners get each
 * block of bytes wrapped in a RawDataPacket whose flag is true for sent and false for received
 * data, and port listeners hear open and close events. PortMaster holds the single current Port in
 * static state and closes an open one before building a replacement. FakePort produces random aux
 * packets and a text line on a timer, while TcpPort reads asynchronously into a reused buffer and
 * starts the next read after each one.
 */
using System;
using BeldaRix.Communication;
using System.IO.Ports;
using System.Threading;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Windows.Forms;
using BeldaRix.DataTypes;
using System.Linq;
using System.Linq.Expressions;
using System.Text;

namespace BeldaRix
{
    /// <summary>
    /// Assign and Remove add or drop a listener of type T; Port implements it twice, once for each
    /// kind of listener.
    /// </summary>
    public interface IObservable<T>                 { void Assign(T o);      void Remove(T o);      }

    namespace Communication
    {
        public interface IBaseObserver<T> where T : IPacket { void NewData(T value); }
        public interface IRawDataObserver           : IBaseObserver<RawDataPacket>  { }
        public interface IAuxObserver               : IBaseObserver<AuxPacket>      { }
        public interface IDataObserver              : IBaseObserver<DataPacket>     { }
        public interface IBus<P, O>  : IObservable<O> where P : IPacket { void Send(P packet); }
        public interface IParser<T>                 { void Add(byte[] queue); bool ItemParsed();    T Get();        void Reset();  }
        public interface IPortObserver              { void PortOpened(PortConfiguration port);      void PortClosed();              }

        /// <summary>
        /// Simulated link that needs no hardware and produces received traffic from a background
        /// thread once opened.
        /// </summary>
        public class FakePort : Port
        {
            private Thread _runningThread;

            public FakePort()
                : base(PortConfiguration.TYPE.FAKE, "FAKE1", 1234)
            {
            }

            public override bool Open()
            {
                // Each Open starts a fresh thread and keeps only the newest one in _runningThread,
                // which Close later stops.
                _runningThread = new Thread(_Thread);
                _runningThread.Start();
                isOpen = true;
                NotifyPortOpened();
                return true;
            }

            public override bool Close()
            {
                _runningThread.Abort();
                isOpen = false;
                NotifyPortClosed();
                return true;
            }

            public override bool Send(byte[] data)
            {
                // Sent bytes go nowhere and are only echoed to listeners as a transmitted packet,
                // the same way TcpPort reports its own sends.
                NotifyNewData(new RawDataPacket(data, true));
                return true;
            }

            private void _Thread()
            {
                // current is the next due time. The spin wait holds until that time, and then
                // current moves 50 ms on, so one pair of packets goes out per 50 ms on a fixed
                // schedule instead of drifting with how long each pass takes. If a pass runs late,
                // the following passes skip the wait until the schedule catches up.
                DateTime current = DateTime.Now;
                Random rand = new Random();

                while (true)
                {
                    Thread.Sleep(1);

                    while (DateTime.Now < current) { }
                    current = current + new TimeSpan(0, 0, 0, 0, 50);

                    // Source and target are picked at random from the whole AuxDevices list and
                    // may be the same device; with 4 devices, rand.Next() % 4 gives an index from
                    // 0 to 3. An empty list makes the modulo throw DivideByZeroException on this
                    // thread.
                    AuxDevice device1 = AuxDevices.Get().ElementAt(rand.Next() % AuxDevices.Get().Count());
                    AuxDevice device2 = AuxDevices.Get().ElementAt(rand.Next() % AuxDevices.Get().Count());
                    AuxCommand command1;
                    // The command comes from the second device's commands. A device with none gets
                    // UNRECOGNIZED_COMMAND instead, which also avoids a modulo by zero.
                    if (device2.commands.Count() != 0) command1 = device2.commands.ElementAt(rand.Next() % device2.commands.Count());
                    else command1 = AuxMtrCommands.UNRECOGNIZED_COMMAND;
                    AuxPacket auxPacket = new AuxPacket(device1, device2, command1, false, true);
                    // Each tick reports the binary aux packet and then a plain text line as two
                    // separate received packets.
                    NotifyNewData(new RawDataPacket(auxPacket.ToBinary(), false));
                    NotifyNewData(new RawDataPacket(Encoding.ASCII.GetBytes("Hello world\n"), false));
                }
            }
        }

        /// <summary>
        /// Base for every link: subclasses do the transport and call the Notify methods, and the
        /// listener bookkeeping is kept here.
        /// </summary>
        public abstract class Port : IObservable<IRawDataObserver>, IObservable<IPortObserver>
        {
            public PortConfiguration.TYPE type          { get; private set; }
            public string name                          { get; private set; }
            public int value                            { get; private set; }
            /// <summary>
            /// Only subclasses set isOpen, and PortMaster reads it to decide whether to close a
            /// port before replacing it.
            /// </summary>
            public bool isOpen                          { get; protected set; }
            protected List<IRawDataObserver> _dataObservers = new List<IRawDataObserver>();
            protected List<IPortObserver> _portObservers = new List<IPortObserver>();

            public abstract bool Open();
            public abstract bool Close();
            public abstract bool Send(byte[] data);

            public Port(PortConfiguration.TYPE type, string name, int value)
            {
                this.type = type;
                this.name = name;
                this.value = value;
                this.isOpen = false;
            }

            /// <summary>
            /// Listeners are called from a copy taken under the list's lock, since another thread
            /// may assign or remove one meanwhile.
            /// </summary>
            protected void NotifyNewData(RawDataPacket packet)
            {
                foreach (IRawDataObserver observer in _Copy(_dataObservers)) observer.NewData(packet);
            }

            protected void NotifyPortOpened()
            {
                // Each listener gets its own new PortConfiguration built from the port's type,
                // name and value.
                foreach (IPortObserver observer in _Copy(_portObservers)) observer.PortOpened(new PortConfiguration(type, name, value));
            }

            protected void NotifyPortClosed()
            {
                foreach (IPortObserver observer in _Copy(_portObservers)) observer.PortClosed();
            }

            private static List<T> _Copy<T>(List<T> observers)
            {
                // Listeners are called outside the lock, so one can remove itself during its own
                // callback. A listener removed by another thread may still receive a call that is
                // already under way.
                lock (observers) return observers.ToList();
            }

            public void Assign(IRawDataObserver o)
            {
                lock (_dataObservers) _dataObservers.Add(o);
            }

            public void Remove(IRawDataObserver o)
            {
                lock (_dataObservers) _dataObservers.Remove(o);
            }

            public void Assign(IPortObserver o)
            {
                lock (_portObservers) _portObservers.Add(o);
                // A new port listener is told the current state at once, so it does not wait for
                // the next open or close event; this call runs outside the lock.
                if (isOpen) o.PortOpened(new PortConfiguration(type, name, value));
                else o.PortClosed();
            }

            public void Remove(IPortObserver o)
            {
                lock (_portObservers) _portObservers.Remove(o);
            }

            /// <summary>
            /// PortMaster calls this before reopening the last port, so listeners assigned earlier
            /// are not kept.
            /// </summary>
            public void ClearObserver()
            {
                lock (_portObservers) _portObservers.Clear();
                lock (_dataObservers) _dataObservers.Clear();
            }

            public override string ToString()
            {
                return name + ":" + value.ToString();
            }
        }

        /// <summary>
        /// Serializable description of a link; for TCP, name and value hold the host and the port
        /// number.
        /// </summary>
        [Serializable]
        public class PortConfiguration
        {
            public enum TYPE    { FAKE, SERIAL, TCP }

            public string name;
            public int value;
            public TYPE type;

            public PortConfiguration(TYPE type, string name, int value)
            {
                this.type = type;
                this.name = name;
                this.value = value;
            }

            public override string ToString()
            {
                return name + ":" + value.ToString();
            }
        }

        /// <summary>
        /// Keeps one Port for the whole program; each Open method below replaces it.
        /// </summary>
        public static class PortMaster
        {
            private static Port _port;

            public static bool OpenLastPort()
            {
                if (_port != null)
                {
                    // Because listeners are cleared before the port reopens, callers must assign
                    // them again after OpenLastPort.
                    _port.ClearObserver();
                    return _port.Open();
                }
                else return false;
            }

            /// <summary>
            /// This only takes effect while no port is held; once any port is set, later calls are
            /// ignored.
            /// </summary>
            public static void SetLastPort(Port port)
            {
                if (_port == null)
                {
                    _port = port;
                }
            }

            public static bool OpenComPort(string port, int baudRate)
            {
                // An open port is closed first, but a closed old port is simply dropped together
                // with its listeners.
                if (IsPortOpen()) ClosePort();
                _port = new ComPort(port, baudRate);
                return _port.Open();
            }

            public static bool OpenTcpPort(string ip, int port)
            {
                if (IsPortOpen()) ClosePort();
                _port = new TcpPort(ip, port);
                return _port.Open();
            }

            public static bool OpenFakePort()
            {
                if (IsPortOpen()) ClosePort();
                _port = new FakePort();
                return _port.Open();
            }

            public static bool ClosePort()
            {
                // A missing or already closed port counts as success.
                if (IsPortOpen()) return _port.Close();
                else return true;
            }

            public static bool IsPortOpen()
            {
                if (_port != null) return _port.isOpen;
                else return false;
            }

            public static Port GetPort()
            {
                return _port;
            }
        }

        public class TcpPort : Port
        {
            private TcpClient _tcpClient;
            private string _hostName;
            private int _portNum;
            private const int _RX_BUFFER_LENGTH = 1024;
            /// <summary>
            /// One receive buffer is reused for every read, so each read's bytes are copied out
            /// before the next read starts.
            /// </summary>
            private byte[] _rxBuffer = new byte[_RX_BUFFER_LENGTH];
            
            public TcpPort(string hostname, int portNum) : base(PortConfiguration.TYPE.TCP, hostname, portNum)
            {
                this._hostName = hostname;
                this._portNum = portNum;
            }

            public override bool Open()
            {
                // Opening a port that is already open returns false instead of reconnecting.
                if (!isOpen)
                {
                    _tcpClient = new TcpClient();
                    var result = _tcpClient.BeginConnect(_hostName, _portNum, null, null);
                    var waitHandle = result.AsyncWaitHandle;

                    try
                    {
                        // Connect is bounded to 5 seconds; on timeout the client is closed and Open
                        // reports failure.
                        if (!result.AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(5), false))
                        {
                            _tcpClient.Close();
                            isOpen = false;
                            return false;
                        }
                        else if (_tcpClient.Connected)
                        {
                            // The first read is started before isOpen is set and listeners are
                            // told; every later read is started from _RxDataAvailable.
                            _tcpClient.GetStream().BeginRead(_rxBuffer, 0, _RX_BUFFER_LENGTH, _RxDataAvailable, _tcpClient);
                            isOpen = true;
                            NotifyPortOpened();
                            return true;
                        }
                        else
                        {
                            // The wait finished but the attempt did not connect, so the client is
                            // closed and Open fails without notifying anyone.
                            _tcpClient.Close();
                            return false;
                        }
                    }
                    finally
                    {
                        // The wait handle is closed on every path, including the early returns.
                        waitHandle.Close();
                    }
                }
                else return false;
            }

            public override bool Close()
            {
                if (isOpen)
                {
                    // If closing throws, the port stays marked open, no listener is told and false
                    // is returned.
                    try
                    {
                        _tcpClient.Close();
                        isOpen = false;
                        NotifyPortClosed();
                        return true;
                    }
                    catch
                    {
                    }
                }
                
                return false;
            }

            public override bool Send(byte[] data)
            {
                if (isOpen)
                {
                    // Outgoing bytes are reported to listeners as a transmitted packet before the
                    // blocking write to the stream.
                    NotifyNewData(new RawDataPacket(data, true));
                    _tcpClient.GetStream().Write(data, 0, data.Length);
                    return true;
                }
                else return false;
            }

            /// <summary>
            /// Called when a read completes: copies the bytes out, starts the next read, then
            /// passes the copy to listeners. Exceptions other than IOException are swallowed, so
            /// reading stops if one happens before the next read is started.
            /// </summary>
            private void _RxDataAvailable(IAsyncResult ar)
            {
                try
                {
                    // EndRead returns how many bytes the finished read stored, at most 1024.
                    var actual = _tcpClient.GetStream().EndRead(ar);
                    // A zero-length read means the remote end closed the connection; it is not
                    // passed on to listeners.
                    if (actual == 0) { Close(); return; }
                    var received = new byte[actual];
                    // For example, a 20-byte read copies buffer indices 0 to 19 into a new 20-byte
                    // array, which frees the shared buffer for the next read.
                    Array.Copy(_rxBuffer, received, actual);
                    // The next read is started before listeners are called, so data can keep
                    // arriving while they run.
                    _tcpClient.GetStream().BeginRead(_rxBuffer, 0, _RX_BUFFER_LENGTH, _RxDataAvailable, this);

                    NotifyNewData(new RawDataPacket(received, false));
                }
                catch (System.IO.IOException)
                {
                    // A network error ends reading for good, so the link is closed and listeners
                    // told.
                    Close();
                }
                catch
                {
                }
            }
        }
    }
}
