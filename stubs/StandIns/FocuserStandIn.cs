// Stand-in for a telescope focuser, a device that is not rebuilt here. It answers AUX frames as a
// motor controller at FOCUSER (0x12), and with the same motor command set at ALT (0x11) and AZM
// (0x10), on a TCP port on 127.0.0.1; StartSerialLink bridges that port to a pseudo-terminal
// linked as /dev/ttyUSB<n> with socat. In hand-controller mode it answers the passthrough frames
// that BackOfHcBus sends, and ignores plain AUX frames.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using BeldaRix.Communication;
using BeldaRix.DataTypes;

namespace StandIns {
	/// <summary>
	/// One motor's state. Moves are worked out from the time passed whenever the state is read.
	/// </summary>
	public class Motor {
		public const int GOTO_SPEED = 4000;           // steps per second
		public double calibrationStepSeconds = 0.4;

		public int position = 20000;
		public int target;
		public bool goingTo;
		public int slewRate;                          // signed: positive moves up
		public bool calibrating, calibrated;
		public byte posBacklash, negBacklash;
		public Dictionary<byte, byte[]> settings = new Dictionary<byte, byte[]>();
		private DateTime _calibrationStart, _lastUpdate = DateTime.Now;

		public int calibrationStep {
			get { return calibrating || calibrated ? Math.Min(12, (int)((DateTime.Now - _calibrationStart).TotalSeconds / calibrationStepSeconds)) : 0; }
		}

		public void Advance() {
			double seconds = (DateTime.Now - _lastUpdate).TotalSeconds;
			_lastUpdate = DateTime.Now;
			if (goingTo) {
				int step = (int)(GOTO_SPEED * seconds);
				if (Math.Abs(target - position) <= step) { position = target; goingTo = false; }
				else position += Math.Sign(target - position) * step;
			} else if (slewRate != 0) {
				position = Math.Max(0, Math.Min(0xFFFFFF, position + (int)(slewRate * Math.Abs(slewRate) * 20 * seconds)));
			}
			if (calibrating && calibrationStep == 12) { calibrating = false; calibrated = true; }
		}

		/// <summary>
		/// Applies a command and gives the reply's data: empty for a set command, null for none.
		/// </summary>
		public byte[] Handle(AuxCommand cmd, byte[] data) {
			Advance();
			if (cmd == AuxMtrCommands.GET_POSITION) return AuxCommon.GetBAM(position);
			if (cmd == AuxMtrCommands.GOTO || cmd == AuxMtrCommands.GOTO2) { target = new BamAuxData(data).valueBam; goingTo = true; slewRate = 0; }
			else if (cmd == AuxMtrCommands.SET_POSITION) position = new BamAuxData(data).valueBam;
			else if (cmd == AuxMtrCommands.IS_GOTO_OVER) return new byte[] { goingTo ? (byte)0x00 : (byte)0xFF };
			else if (cmd == AuxMtrCommands.PMSLEW_RATE) { slewRate = data[0]; goingTo = false; }
			else if (cmd == AuxMtrCommands.NMSLEW_RATE) { slewRate = -data[0]; goingTo = false; }
			else if (cmd == AuxMtrCommands.HS_CALIBRATION_ENABLE) {
				calibrating = data[0] != 0;
				calibrated = false;
				_calibrationStart = DateTime.Now;
			}
			else if (cmd == AuxMtrCommands.IS_HS_CALIBRATED) return new byte[] { calibrated ? (byte)1 : (byte)0, (byte)calibrationStep };
			else if (cmd == AuxMtrCommands.SET_POS_BACKLASH) posBacklash = data[0];
			else if (cmd == AuxMtrCommands.SET_NEG_BACKLASH) negBacklash = data[0];
			else if (cmd == AuxMtrCommands.GET_POS_BACKLASH) return new byte[] { posBacklash };
			else if (cmd == AuxMtrCommands.GET_NEG_BACKLASH) return new byte[] { negBacklash };
			else if (cmd == AuxMtrCommands.GET_VERSION) return new byte[] { 7, 11, 0x04, 0xD2 };
			else settings[cmd.value] = data;
			return new byte[0];
		}
	}

	public class FocuserStandIn : IDisposable {
		public readonly Dictionary<byte, Motor> motors = new Dictionary<byte, Motor> {
			{ AuxDevices.AZM.value, new Motor() }, { AuxDevices.ALT.value, new Motor() }, { AuxDevices.FOCUSER.value, new Motor() }
		};
		/// <summary>Every frame received, in order.</summary>
		public readonly List<RawAuxPacket> received = new List<RawAuxPacket>();
		public int port { get; private set; }
		public bool handController { get; private set; }

		private TcpListener _listener;
		private List<TcpClient> _clients = new List<TcpClient>();
		private Process _socat;
		private string _link;

		/// <summary>
		/// Reads a motor's state (the focuser's by default) as it is now.
		/// </summary>
		public T Read<T>(Func<Motor, T> read, byte device = 0x12) {
			lock (this) {
				motors[device].Advance();
				return read(motors[device]);
			}
		}

		public FocuserStandIn(bool handController = false, int port = 0) {
			this.handController = handController;
			_listener = new TcpListener(IPAddress.Loopback, port);
			_listener.Start();
			this.port = ((IPEndPoint)_listener.LocalEndpoint).Port;
			new Thread(_Accept) { IsBackground = true }.Start();
		}

		/// <summary>
		/// Starts socat between a new pseudo-terminal, linked as the first free /dev/ttyUSB<n>,
		/// and this stand-in's TCP port, and gives the link's path.
		/// </summary>
		public string StartSerialLink() {
			int n = 0;
			while (File.Exists("/dev/ttyUSB" + n)) n++;
			_link = "/dev/ttyUSB" + n;
			_socat = Process.Start(new ProcessStartInfo("socat", "pty,raw,echo=0,link=" + _link + " tcp:127.0.0.1:" + port) { UseShellExecute = false });
			for (int i = 0; i < 100 && !File.Exists(_link); i++) Thread.Sleep(50);
			return _link;
		}

		public void Dispose() {
			_listener.Stop();
			lock (_clients) foreach (var c in _clients) c.Close();
			if (_socat != null && !_socat.HasExited) { _socat.Kill(); _socat.WaitForExit(); }
			// A killed socat leaves its link behind.
			if (_link != null) File.Delete(_link);
		}

		private void _Accept() {
			try {
				while (true) {
					var client = _listener.AcceptTcpClient();
					lock (_clients) _clients.Add(client);
					new Thread(() => _Serve(client)) { IsBackground = true }.Start();
				}
			}
			catch (SocketException) { }
		}

		private void _Serve(TcpClient client) {
			var stream = client.GetStream();
			var parser = new AuxParser();
			var passthrough = new List<byte>();
			var buffer = new byte[256];
			try {
				int count;
				while ((count = stream.Read(buffer, 0, buffer.Length)) > 0) {
					var chunk = buffer.Take(count).ToArray();
					if (handController) {
						passthrough.AddRange(chunk);
						_ServePassthrough(stream, passthrough);
					} else {
						parser.Add(chunk);
						while (parser.ItemParsed()) _ServeAux(stream, parser.Get());
					}
				}
			}
			catch (IOException) { }
			catch (ObjectDisposedException) { }
		}

		private void _ServeAux(Stream stream, RawAuxPacket p) {
			var reply = _Handle(p);
			if (reply == null) return;
			AuxDevice motor = AuxDevices.Get(p.destination);
			var packet = new AuxPacket(motor, AuxDevices.Get(p.source), motor.commands.Get(p.command), new AuxData(reply), false, false);
			var bytes = packet.ToBinary();
			stream.Write(bytes, 0, bytes.Length);
		}

		/// <summary>
		/// A passthrough frame is 0x50, data length + 1, destination, command, 3 data bytes and
		/// 0x08; queries are answered with 8 data bytes and '#'.
		/// </summary>
		private void _ServePassthrough(Stream stream, List<byte> bytes) {
			while (bytes.Count >= 8) {
				if (bytes[0] != 0x50 || bytes[7] != 0x08) { bytes.RemoveAt(0); continue; }
				var data = bytes.Skip(4).Take(Math.Min(3, Math.Max(0, bytes[1] - 1))).ToArray();
				var reply = _Handle(new RawAuxPacket(AuxDevices.NXS_HC.value, bytes[2], bytes[3], data, false));
				bytes.RemoveRange(0, 8);
				if (reply == null || reply.Length == 0) continue;
				var answer = new byte[9];
				Array.Copy(reply, answer, reply.Length);
				answer[8] = 0x23;
				stream.Write(answer, 0, answer.Length);
			}
		}

		private byte[] _Handle(RawAuxPacket p) {
			lock (this) {
				received.Add(p);
				Motor motor;
				if (!motors.TryGetValue(p.destination, out motor)) return null;
				return motor.Handle(AuxDevices.Get(p.destination).commands.Get(p.command), p.data);
			}
		}
	}
}
