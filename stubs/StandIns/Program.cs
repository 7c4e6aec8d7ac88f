// Starts a stand-in from the command line (see the README):
//   StandIns.exe focuser [--hc] [--serial] [--port N]
//   StandIns.exe wifi [--port N]
// It runs until its standard input closes.
using System;
using System.Linq;

namespace StandIns {
	static class Program {
		static int Main(string[] args) {
			int index = Array.IndexOf(args, "--port");
			int port = index >= 0 ? int.Parse(args[index + 1]) : 0;
			IDisposable standIn;
			if (args.FirstOrDefault() == "focuser") {
				var focuser = new FocuserStandIn(args.Contains("--hc"), port);
				Console.WriteLine("focuser on 127.0.0.1:" + focuser.port + (focuser.handController ? " (hand controller)" : ""));
				if (args.Contains("--serial")) Console.WriteLine("focuser on " + focuser.StartSerialLink());
				standIn = focuser;
			} else if (args.FirstOrDefault() == "wifi") {
				var wifi = new WifiModuleStandIn(port);
				Console.WriteLine("wifi module on 127.0.0.1:" + wifi.port);
				standIn = wifi;
			} else {
				Console.Error.WriteLine("usage: StandIns.exe focuser [--hc] [--serial] [--port N] | wifi [--port N]");
				return 2;
			}
			Console.Out.Flush();
			while (Console.In.ReadLine() != null) { }
			standIn.Dispose();
			return 0;
		}
	}
}
