using System;
using BeldaRix.Communication;
using BeldaRix.DataTypes;
using StandIns;
using Xunit;

namespace FocuserCalibrationProgram.Tests {
	public class CommunicatorTests {
		private static AuxCommunicator Link(FocuserStandIn focuser) {
			var port = new TcpPort("127.0.0.1", focuser.port);
			Assert.True(port.Open());
			return new AuxCommunicator(new AuxBus(port));
		}

		private static byte[] Kept(FocuserStandIn focuser, AuxCommand cmd, AuxDevice device) {
			return focuser.Read(m => m.settings.ContainsKey(cmd.value) ? m.settings[cmd.value] : null, device.value);
		}

		[Fact]
		public void FocuserCommunicatorDrivesTheFocuser() {
			using (var focuser = new FocuserStandIn()) {
				var comm = new FocuserCommunicator(Link(focuser));
				Assert.True(comm.Connect());
				Assert.Equal(new object[] { true, 7, 11, 1234 }, new object[] { comm.connected, comm.version.major, comm.version.minor, comm.version.build });

				comm.SetPosition(1000);
				Assert.Equal(1000, comm.GetPosition().value);
				comm.Goto(1800);
				// At 4000 steps a second, the 800 steps from 1000 to 1800 take about 0.2 s, so the
				// goto is still running at the first check.
				Assert.False(comm.IsGotoOver().value);
				Assert.True(ProgramHarness.WaitFor(() => comm.IsGotoOver().value, 5));
				Assert.Equal(1800, comm.GetPosition().value);

				comm.Slew(FocuserCommunicator.DIRECTION.POS, 5);
				comm.GetPosition();
				Assert.Equal(5, focuser.Read(m => m.slewRate));
				comm.Slew(FocuserCommunicator.DIRECTION.NEG, 4);
				comm.GetPosition();
				Assert.Equal(-4, focuser.Read(m => m.slewRate));

				// The bytes checked below fit these rules: Track sends the rate × 10240 in three
				// bytes (2.5 gives 0x006400), custom rate 9 sends the rate × 1000 in two (1.5
				// gives 0x05DC), and each PID gain goes as 16 bits, so -2 is 0xFFFE.
				comm.Track(2.5m);
				comm.SetCustomRate9(1.5m);
				Assert.True(comm.SetPid(300, -2, 7));
				comm.SetBacklash(42);
				Assert.Equal(42, comm.GetBacklash());
				Assert.Equal(42, focuser.Read(m => m.negBacklash));
				Assert.Equal(new byte[] { 0, 0x64, 0 }, Kept(focuser, AuxMtrCommands.PTRACK, AuxDevices.FOCUSER));
				Assert.Equal(new byte[] { 1 }, Kept(focuser, AuxMtrCommands.SET_CUSTOM_RATE9_ENA, AuxDevices.FOCUSER));
				Assert.Equal(new byte[] { 0x05, 0xDC }, Kept(focuser, AuxMtrCommands.SET_CUSTOM_RATE9, AuxDevices.FOCUSER));
				Assert.Equal(new byte[] { 0x01, 0x2C }, Kept(focuser, AuxMtrCommands.SET_PID_KP, AuxDevices.FOCUSER));
				Assert.Equal(new byte[] { 0xFF, 0xFE }, Kept(focuser, AuxMtrCommands.SET_PID_KI, AuxDevices.FOCUSER));
				Assert.Equal(new byte[] { 0x00, 0x07 }, Kept(focuser, AuxMtrCommands.SET_PID_KD, AuxDevices.FOCUSER));
				comm.Track(0m);
				comm.GetPosition();
				Assert.Equal(new byte[] { 0, 0, 0 }, Kept(focuser, AuxMtrCommands.NTRACK, AuxDevices.FOCUSER));

				comm.EnableCalibration(true);
				Assert.False(comm.IsCalibrated());
				Assert.True(ProgramHarness.WaitFor(() => comm.GetCalibrationStep() >= 2, 5));
				Assert.True(ProgramHarness.WaitFor(() => comm.IsCalibrated(), 10));
				Assert.Equal(12, comm.GetCalibrationStep());
				comm.EnableCalibration(false);
				Assert.Equal(0, comm.GetCalibrationStep());

				var sent = new AuxPacket(AuxDevices.NEX_REMOTE, AuxDevices.FOCUSER, AuxMtrCommands.SET_APPROACH_DIR_NEG, new AuxData((byte)1), true, true);
				comm.SendCommand(sent);
				comm.GetPosition();
				Assert.Equal(new byte[] { 1 }, Kept(focuser, AuxMtrCommands.SET_APPROACH_DIR_NEG, AuxDevices.FOCUSER));
			}
		}

		[Fact]
		public void FocuserCommunicatorReportsNoReply() {
			// A TestPort with no answer acts as a silent device, and the short timeout keeps each
			// failing call to about 100 ms.
			var comm = new FocuserCommunicator(new AuxCommunicator(new AuxBus(new TestPort())));
			comm.SetTimeOut(TimeSpan.FromMilliseconds(100));
			Assert.False(comm.Connect());
			Assert.False(comm.connected);
			Assert.False(comm.GetPosition().isValid);
			Assert.False(comm.IsGotoOver().isValid);
			Assert.False(comm.IsCalibrated());
			Assert.Equal(-1, comm.GetCalibrationStep());
			Assert.Equal(0, comm.GetBacklash());
		}

		[Fact]
		public void TelescopeCommunicatorDrivesBothAxes() {
			using (var focuser = new FocuserStandIn()) {
				var comm = new TelescopeCommunicator(Link(focuser));
				Assert.True(comm.Connect());
				Assert.Equal(new object[] { true, 7, 11, 1234 }, new object[] { comm.connected, comm.version.major, comm.version.minor, comm.version.build });
				byte alt = AuxDevices.ALT.value, azm = AuxDevices.AZM.value;
				Func<byte, int> position = axis => focuser.Read(m => m.position, axis);

				// A position is the angle × 2^24 / 360 with the fraction dropped: 1° gives
				// 46603.38, so 46603, and 2° gives 93206.76, so 93206.
				comm.SetPosition(TelescopeCommunicator.AXIS.ALT, new Angle(1m));
				comm.SetPosition(TelescopeCommunicator.AXIS.AZM, new Angle(2m));
				Assert.True(comm.IsGotoOver().value);
				Assert.Equal(46603, position(alt));
				Assert.Equal(93206, position(azm));

				comm.Goto(TelescopeCommunicator.AXIS.AZM, new Angle(2.1m));
				Assert.False(comm.IsGotoOver().value);
				Assert.True(ProgramHarness.WaitFor(() => comm.IsGotoOver().value, 5));
				Assert.Equal(97867, position(azm));
				// The first angle goes to AZM and the second to ALT, where 1.05° gives 48933.
				comm.Goto(new Angle(2m), new Angle(1.05m));
				Assert.True(ProgramHarness.WaitFor(() => comm.IsGotoOver().value, 5));
				Assert.Equal(93206, position(azm));
				Assert.Equal(48933, position(alt));

				// UP and DOWN drive ALT and RIGHT and LEFT drive AZM; the rate reaches the motor
				// unchanged, with a minus sign for DOWN and LEFT.
				foreach (var slew in new[] { Tuple.Create(TelescopeCommunicator.DIRECTION.UP, alt, 3), Tuple.Create(TelescopeCommunicator.DIRECTION.DOWN, alt, -3),
						Tuple.Create(TelescopeCommunicator.DIRECTION.RIGHT, azm, 3), Tuple.Create(TelescopeCommunicator.DIRECTION.LEFT, azm, -3) }) {
					comm.Slew(slew.Item1, 3);
					comm.IsGotoOver();
					Assert.Equal(slew.Item3, focuser.Read(m => m.slewRate, slew.Item2));
				}

				comm.Track(TelescopeCommunicator.AXIS.ALT, -1m);
				comm.SetCustomRate9(TelescopeCommunicator.AXIS.AZM, 2m);
				Assert.True(comm.SetPid(TelescopeCommunicator.AXIS.ALT, 1, 2, 3));
				comm.DisableSwitches();
				comm.SendCommand(new AuxPacket(AuxDevices.NEX_REMOTE, AuxDevices.AZM, AuxMtrCommands.CORDWRAP_ON, true, true));
				comm.IsGotoOver();
				Assert.Equal(new byte[] { 0, 0x28, 0 }, Kept(focuser, AuxMtrCommands.NTRACK, AuxDevices.ALT));
				Assert.Equal(new byte[] { 0x07, 0xD0 }, Kept(focuser, AuxMtrCommands.SET_CUSTOM_RATE9, AuxDevices.AZM));
				Assert.Equal(new byte[] { 0, 3 }, Kept(focuser, AuxMtrCommands.SET_PID_KD, AuxDevices.ALT));
				Assert.Equal(new byte[] { 0 }, Kept(focuser, AuxMtrCommands.SET_HARDSWITCH_ENABLE, AuxDevices.ALT));
				Assert.Equal(new byte[] { 0 }, Kept(focuser, AuxMtrCommands.SET_HARDSWITCH_ENABLE, AuxDevices.AZM));
				// CORDWRAP_ON carries no data, so it is kept as an empty array, while a command
				// never sent gives null.
				Assert.Equal(new byte[0], Kept(focuser, AuxMtrCommands.CORDWRAP_ON, AuxDevices.AZM));
				Assert.Null(Kept(focuser, AuxMtrCommands.SET_CUSTOM_RATE9, AuxDevices.ALT));
			}
		}

		/// <summary>The module's answer to a command that is not waited on must land before the next.</summary>
		private static void Settle(Func<bool> applied) {
			Assert.True(ProgramHarness.WaitFor(applied, 2));
			System.Threading.Thread.Sleep(100);
		}

		[Fact]
		public void ZentriCommunicatorDrivesTheWifiModule() {
			using (var module = new WifiModuleStandIn()) {
				var port = new TcpPort("127.0.0.1", module.port);
				Assert.True(port.Open());
				var comm = new ZentriCommunicator(port);

				// Before "$$$" the module answers nothing, so Get fails with null.
				Assert.Equal(Tuple.Create(false, (string)null), comm.Get("wlan.mac"));
				Assert.True(comm.EnterCommandMode());
				Assert.Equal(Tuple.Create(true, WifiModuleStandIn.MAC), comm.Get("wlan.mac"));
				// Name and value go in one string; the module splits a line into at most three
				// words, so the value may hold spaces.
				comm.Set("wlan.ssid Observatory");
				Settle(() => module.settings["wlan.ssid"] == "Observatory");
				Assert.Equal(Tuple.Create(true, "Observatory"), comm.Get("wlan.ssid"));
				comm.Save();
				Settle(() => module.saves == 1);
				comm.Reboot();
				Settle(() => module.reboots == 1);
				Assert.False(comm.Get("wlan.ssid").Item1);

				comm.FactoryReset();
				Assert.Equal("", module.settings["wlan.ssid"]);

				Assert.True(comm.EnterCommandMode());
				comm.Dispose();
				Assert.False(comm.Get("wlan.mac").Item1);
			}
		}
	}
}
