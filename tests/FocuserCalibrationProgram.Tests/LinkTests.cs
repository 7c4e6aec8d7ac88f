/*
 * Tests the port layer below the program: PortMaster keeping a single active link, the
 * self-running FakePort, TcpPort against FocuserStandIn and a bare listener, and DataBus with
 * DataCommunicator fed by TestPort. Ports deliver to Collector instances from their own threads,
 * so the tests lock each collector while reading it.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using BeldaRix.Communication;
using BeldaRix.DataTypes;
using StandIns;
using Xunit;

namespace FocuserCalibrationProgram.Tests {
	public class LinkTests {
		[Fact]
		public void PortMasterOpensOneLinkAtATimeAndReopensTheLast() {
			using (var focuser = new FocuserStandIn()) {
				Assert.True(PortMaster.OpenFakePort());
				var fake = PortMaster.GetPort();
				Assert.Equal(PortConfiguration.TYPE.FAKE, fake.type);

				Assert.True(PortMaster.OpenTcpPort("127.0.0.1", focuser.port));
				// Opening a second link closes the one opened before it.
				Assert.False(fake.isOpen);
				Assert.Equal(PortConfiguration.TYPE.TCP, PortMaster.GetPort().type);

				// The serial link name comes from FocuserStandIn; a full focuser connect over that
				// port must succeed.
				Assert.True(PortMaster.OpenComPort(focuser.StartSerialLink(), 19200));
				var serial = PortMaster.GetPort();
				Assert.Equal(PortConfiguration.TYPE.SERIAL, serial.type);
				Assert.True(new FocuserCommunicator(new AuxCommunicator(new AuxBus(serial))).Connect());

				// The stored port stays; a later one is ignored, and reopening drops old listeners.
				var listener = new Collector();
				serial.Assign((IRawDataObserver)listener);
				PortMaster.SetLastPort(new FakePort());
				Assert.True(PortMaster.ClosePort());
				Assert.False(PortMaster.IsPortOpen());
				Assert.True(PortMaster.OpenLastPort());
				Assert.Same(serial, PortMaster.GetPort());
				Assert.True(serial.isOpen);
				serial.Send(new byte[] { 1 });
				Assert.Empty(listener.raw);

				// A failed open leaves no port active, and ClosePort still reports success with
				// nothing open.
				Assert.False(PortMaster.OpenComPort("/dev/ttyUSB-none", 19200));
				Assert.False(PortMaster.IsPortOpen());
				Assert.True(PortMaster.ClosePort());
			}
		}

		[Fact]
		public void FakePortSimulatesTrafficAndEchoesSends() {
			var port = new FakePort();
			var aux = new Collector();
			var text = new Collector();
			new AuxBus(port).Assign(aux);
			var data = new DataBus();
			port.Assign(data);
			data.Assign(text);

			Assert.True(port.Open());
			// Once open, the fake port produces aux traffic on its own; ten packets within five
			// seconds show its generator is running.
			Assert.True(ProgramHarness.WaitFor(() => { lock (aux) return aux.aux.Count >= 10; }, 5));
			port.Send(Encoding.ASCII.GetBytes("sent"));
			Assert.True(port.Close());
			Thread.Sleep(100);
			lock (aux) Assert.All(aux.aux, p => Assert.True(AuxDevices.Has(p.source.value) && AuxDevices.Has(p.destination.value)));
			lock (text) {
				Assert.Contains(text.data, p => p.str == "Hello world\n" && !p.isTx);
				Assert.Contains(text.data, p => p.str == "sent" && p.isTx);
			}
			int count = aux.aux.Count;
			// A steady count after a further pause shows that Close stopped the generator.
			Thread.Sleep(200);
			Assert.Equal(count, aux.aux.Count);
			Assert.False(port.isOpen);
		}

		[Fact]
		public void TcpPortConnectsSendsAndReceives() {
			using (var focuser = new FocuserStandIn()) {
				var port = new TcpPort("127.0.0.1", focuser.port);
				var seen = new Collector();
				port.Assign((IRawDataObserver)seen);
				Assert.True(port.Open());
				Assert.False(port.Open());
				var query = new AuxPacket(AuxDevices.NEX_REMOTE, AuxDevices.FOCUSER, AuxMtrCommands.GET_VERSION, true, true).ToBinary();
				Assert.True(port.Send(query));
				Assert.True(ProgramHarness.WaitFor(() => { lock (seen) return seen.raw.Any(p => !p.isTx); }, 5));
				// Received bytes may arrive in several raw chunks, so they are fed to an
				// AuxParser, which assembles the version reply.
				var parser = new AuxParser();
				lock (seen) {
					Assert.Equal(query, seen.raw.First(p => p.isTx).bytes);
					foreach (var p in seen.raw.Where(p => !p.isTx)) parser.Add(p.bytes);
				}
				Assert.Equal(new byte[] { 7, 11, 0x04, 0xD2 }, parser.Get().data);
				Assert.True(port.Close());
				// A second Close, and a Send after closing, both report false.
				Assert.False(port.Close());
				Assert.False(port.Send(query));
			}

			// The remote end closing or resetting the connection closes the port.
			var remoteEnd = new TcpListener(IPAddress.Loopback, 0);
			remoteEnd.Start();
			foreach (var reset in new[] { false, true }) {
				var closing = new TcpPort("127.0.0.1", ((IPEndPoint)remoteEnd.LocalEndpoint).Port);
				Assert.True(closing.Open());
				var remote = remoteEnd.AcceptTcpClient();
				// A zero linger time makes Close reset the connection instead of ending it
				// gracefully, so both ways of losing the peer are tested.
				if (reset) remote.LingerState = new LingerOption(true, 0);
				remote.Close();
				Assert.True(ProgramHarness.WaitFor(() => !closing.isOpen, 5));
			}
			remoteEnd.Stop();

			// Binding to port 0 yields a free port; once the listener is stopped nothing listens
			// there, so Open must fail.
			var unused = new TcpListener(IPAddress.Loopback, 0);
			unused.Start();
			int free = ((IPEndPoint)unused.LocalEndpoint).Port;
			unused.Stop();
			Assert.False(new TcpPort("127.0.0.1", free).Open());
		}

		[Fact]
		public void DataBusRelaysTextAndDataCommunicatorCollectsReceivedBytes() {
			var port = new TestPort();
			var bus = new DataBus();
			var seen = new Collector();
			port.Assign(bus);
			bus.Assign(seen);
			// The communicator attaches to the port rather than to the bus, so it still gets bytes
			// after the collector is removed from the bus.
			var comm = new DataCommunicator(port);

			comm.Send("AT");
			port.Receive(0x4F, 0x4B);
			Assert.Equal(new[] { "AT", "OK" }, seen.data.Select(p => p.str));
			Assert.Equal(new[] { true, false }, seen.data.Select(p => p.isTx));
			Assert.Equal(2, comm.GetByteCount());
			Assert.Equal(new byte[] { 0x4F, 0x4B }, comm.GetReceivedBytes());
			// GetReceivedBytes drains what it returns, so the count falls to 0.
			Assert.Equal(0, comm.GetByteCount());
			bus.Remove(seen);
			port.Receive(1);
			Assert.Equal(2, seen.data.Count);

			// The port's thread delivers while listeners come and go and the bytes are read.
			comm.GetReceivedBytes();
			// 100000 single-byte deliveries race against observers being added and removed and
			// against draining; the total must match exactly, so no byte may be lost or counted
			// twice.
			var delivery = Task.Run(() => { for (int i = 0; i < 100000; i++) port.Receive(1); });
			int total = 0;
			while (!delivery.IsCompleted) {
				var other = new DataBus();
				port.Assign(other);
				port.Remove(other);
				total += comm.GetReceivedBytes().Length;
			}
			delivery.Wait();
			Assert.Equal(100000, total + comm.GetReceivedBytes().Length);
		}
	}
}
