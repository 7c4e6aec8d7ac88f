// Stand-in for the Wi-Fi module that ZentriCommunicator drives, a device that is not rebuilt
// here: text commands over TCP on 127.0.0.1. After "$$$" it answers each command line with its
// echo, a value or result line and the "> " prompt; before that it answers nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace StandIns {
	public class WifiModuleStandIn : IDisposable {
		/// <summary>
		/// A real module reports its own hardware address, but this stub always gives this fixed
		/// one, and its factory_reset accepts only this value.
		/// </summary>
		public const string MAC = "4C:55:CC:1A:2B:3C";
		public readonly Dictionary<string, string> settings = new Dictionary<string, string>();
		public int saves { get; private set; }
		public int reboots { get; private set; }
		public int port { get; private set; }

		private TcpListener _listener;
		private TcpClient _client;

		public WifiModuleStandIn(int port = 0) {
			_Defaults();
			_listener = new TcpListener(IPAddress.Loopback, port);
			_listener.Start();
			this.port = ((IPEndPoint)_listener.LocalEndpoint).Port;
			new Thread(_Serve) { IsBackground = true }.Start();
		}

		public void Dispose() {
			_listener.Stop();
			if (_client != null) _client.Close();
		}

		private void _Defaults() {
			settings.Clear();
			settings["wlan.mac"] = MAC;
			settings["wlan.ssid"] = "";
			settings["softap.ssid"] = "WiFi-Module";
			settings["system.version"] = "1.0.0";
		}

		private void _Serve() {
			try {
				while (true) {
					_client = _listener.AcceptTcpClient();
					var reader = new StreamReader(_client.GetStream(), Encoding.ASCII);
					var stream = _client.GetStream();
					bool commandMode = false;
					string line;
					while ((line = reader.ReadLine()) != null) {
						line = line.TrimEnd('\r');
						if (line == "$$$") commandMode = true;
						if (!commandMode) continue;
						string result;
						lock (this) result = _Run(line, ref commandMode);
						var reply = Encoding.ASCII.GetBytes(line + "\r\n" + result + "\r\n> ");
						stream.Write(reply, 0, reply.Length);
					}
				}
			}
			catch (SocketException) { }
			catch (IOException) { }
			catch (ObjectDisposedException) { }
		}

		private string _Run(string line, ref bool commandMode) {
			var words = line.Split(new[] { ' ' }, 3);
			switch (words[0]) {
				case "$$$": return "Command Mode Start";
				case "get": return words.Length > 1 && settings.ContainsKey(words[1]) ? settings[words[1]] : "Unknown variable";
				case "set":
					if (words.Length < 2 || !settings.ContainsKey(words[1])) return "Unknown variable";
					settings[words[1]] = words.Length > 2 ? words[2] : "";
					return "Set OK";
				case "save": saves++; return "Success";
				case "reboot": reboots++; commandMode = false; return "Rebooting";
				case "factory_reset":
					if (words.Length < 2 || words[1] != settings["wlan.mac"]) return "Invalid MAC";
					_Defaults();
					return "Success";
				default: return "Unknown command";
			}
		}
	}
}
