/*
 * Drives the running program through its window and checks the results on both sides. One side is
 * the status text and controls, read through the harness. The other is the commands and state seen
 * by FocuserStandIn, whose position starts at 20000. Each test starts a fresh program, and most
 * connect it first.
 */
using System.Linq;
using System.Threading;
using BeldaRix.Communication;
using BeldaRix.DataTypes;
using Xunit;

namespace FocuserCalibrationProgram.Tests {
	public class ProgramTests {
		[Fact]
		public void WindowOpensDisconnectedWithWelcome() {
			using (var program = new ProgramHarness()) {
				Assert.StartsWith("Welcome to the JalbeNia program!", program.status);
				Assert.False(program.Ui(() => program.view.focuserGroup.Enabled));
				Assert.True(program.Ui(() => program.view.connectButton.Enabled));
			}
		}

		[Fact]
		public void ConnectWithNoFocuserReportsNotDetected() {
			using (var program = new ProgramHarness()) {
				program.Click(program.view.connectButton);
				program.WaitForStatus("Focuser not detected. Please verify that the focuser is properly connected.");
				// After a failed search the port is closed again.
				Assert.True(ProgramHarness.WaitFor(() => !PortMaster.IsPortOpen(), 2));
			}
		}

		[Fact]
		public void ConnectFindsFocuserStraightOnAuxBus() {
			using (var program = new ConnectedHarness(backlash: 37)) {
				Assert.Equal("Focuser has been detected on port " + program.link, program.status);
				// Here the port value is the baud rate: 19200 when the focuser is reached straight
				// on the aux bus, against 9600 through the hand controller.
				Assert.Equal(19200, PortMaster.GetPort().value);
				// The backlash set in FocuserStandIn before connecting is read back into the box
				// while connecting.
				Assert.Equal("37", program.Ui(() => program.view.backlashBox.Text));
				Assert.True(program.Ui(() => program.view.focuserGroup.Enabled));
				Assert.True(ProgramHarness.WaitFor(() => program.Ui(() => program.view.positionLabel.Text) == "Position: 20000"));
			}
		}

		[Fact]
		public void ConnectFindsFocuserThroughHandController() {
			using (var program = new ConnectedHarness(handController: true, backlash: 12)) {
				Assert.Equal("Focuser has been detected on port " + program.link, program.status);
				Assert.Equal(9600, PortMaster.GetPort().value);
				Assert.Equal("12", program.Ui(() => program.view.backlashBox.Text));
				Assert.True(ProgramHarness.WaitFor(() => program.Ui(() => program.view.positionLabel.Text) == "Position: 20000"));
			}
		}

		[Fact]
		public void ShownPositionFollowsFocuser() {
			using (var program = new ConnectedHarness()) {
				program.focuser.Read(m => m.position = 12345);
				// The label follows a change made only in FocuserStandIn, which shows that the
				// program keeps polling the position.
				Assert.True(ProgramHarness.WaitFor(() => program.Ui(() => program.view.positionLabel.Text) == "Position: 12345"));
			}
		}

		[Fact]
		public void SlewBothWaysThenStop() {
			using (var program = new ConnectedHarness()) {
				var view = program.view;
				// In these cases a box rate of 2, 3 or 1 arrives as 8, 9 or 7, negative for the
				// negative button.
				program.Click(view.slewPosButton, "2", view.slewRateBox);
				Assert.True(ProgramHarness.WaitFor(() => program.focuser.Read(m => m.slewRate) == 8));
				int start = program.focuser.Read(m => m.position);
				Assert.True(ProgramHarness.WaitFor(() => program.focuser.Read(m => m.position) > start));

				program.Click(view.slewNegButton, "3", view.slewRateBox);
				Assert.True(ProgramHarness.WaitFor(() => program.focuser.Read(m => m.slewRate) == -9));
				start = program.focuser.Read(m => m.position);
				Assert.True(ProgramHarness.WaitFor(() => program.focuser.Read(m => m.position) < start));

				program.Click(view.slewStopButton);
				Assert.True(ProgramHarness.WaitFor(() => program.focuser.Read(m => m.slewRate) == 0));
				start = program.focuser.Read(m => m.position);
				Thread.Sleep(300);
				Assert.Equal(start, program.focuser.Read(m => m.position));
			}
		}

		[Fact]
		public void GotoGoesStraightUpOrFinishesFromBelow() {
			using (var program = new ConnectedHarness()) {
				var view = program.view;
				// A target above the position takes one goto. For 29000 below 30000, the program
				// first goes 500 past it to 28500 and then up, so the final approach is from
				// below.
				program.Click(view.gotoButton, "30000", view.gotoBox);
				Assert.True(ProgramHarness.WaitFor(() => program.Ui(() => view.positionLabel.Text) == "Position: 30000"));
				Assert.Equal(new[] { 30000 }, Gotos(program.focuser));

				program.Click(view.gotoButton, "29000", view.gotoBox);
				Assert.True(ProgramHarness.WaitFor(() => program.Ui(() => view.positionLabel.Text) == "Position: 29000"));
				Assert.Equal(new[] { 30000, 28500, 29000 }, Gotos(program.focuser));
				Assert.Equal("Focuser slewing to position 29000", program.status);
			}
		}

		/// <summary>
		/// Reads the raw count of each GOTO that FocuserStandIn received, in order, under its lock.
		/// </summary>
		private static int[] Gotos(StandIns.FocuserStandIn focuser) {
			lock (focuser) return focuser.received.Where(p => p.command == AuxMtrCommands.GOTO.value)
				.Select(p => new BamAuxData(p.data).valueBam).ToArray();
		}

		[Fact]
		public void CalibrationCanBeStoppedOrProgressesToCompletion() {
			using (var program = new ConnectedHarness()) {
				var view = program.view;
				program.Click(view.beginCalibrationButton);
				program.WaitForStatus("Calibration has begun.");
				Assert.True(program.focuser.Read(m => m.calibrating));

				// A slow calibration holds other commands up by one poll at most.
				program.focuser.Read(m => m.calibrationStepSeconds = 1.5);
				Thread.Sleep(6000);
				program.Click(view.slewPosButton, "1", view.slewRateBox);
				Assert.True(ProgramHarness.WaitFor(() => program.focuser.Read(m => m.slewRate) == 7, 4));
				program.focuser.Read(m => m.calibrationStepSeconds = 0.4);

				program.Click(view.stopCalibrationButton);
				program.WaitForStatus("Calibration has been ended");
				// Stopping resets the progress bar to 0 and ends calibrating in FocuserStandIn.
				Assert.Equal(0, program.Ui(() => view.progressBar.Value));
				Assert.False(program.focuser.Read(m => m.calibrating));
				Assert.True(program.Ui(() => view.beginCalibrationButton.Enabled));

				program.Click(view.beginCalibrationButton);
				program.WaitForStatus("Calibration has begun.");
				var seen = new System.Collections.Generic.List<int>();
				Assert.True(ProgramHarness.WaitFor(() => {
					seen.Add(program.Ui(() => view.progressBar.Value));
					return program.status == "Calibration has been completed!";
				}, 20));
				Assert.Equal(100, program.Ui(() => view.progressBar.Value));
				// Progress must land on twelve steps computed with integer division (0, 8, 16, 25
				// … 100), must never decrease, and must show more than two values.
				Assert.All(seen, p => Assert.Contains(p, Enumerable.Range(0, 13).Select(step => step * 100 / 12)));
				Assert.Equal(seen.OrderBy(p => p), seen);
				Assert.True(seen.Distinct().Count() > 2);
			}
		}

		[Fact]
		public void SetBacklashSetsBothDirections() {
			using (var program = new ConnectedHarness()) {
				program.Click(program.view.setBacklashButton, "42", program.view.backlashBox);
				// One value is sent for the positive direction and the negative direction alike.
				Assert.True(ProgramHarness.WaitFor(() => program.focuser.Read(m => m.posBacklash == 42 && m.negBacklash == 42)));
			}
		}

		[Fact]
		public void LosingFocuserReportsAndDisablesControls() {
			using (var program = new ConnectedHarness()) {
				program.focuser.Dispose();
				program.WaitForStatus("Communication with the focuser has been lost!");
				Assert.False(program.Ui(() => program.view.focuserGroup.Enabled));
				Assert.True(program.Ui(() => program.view.connectButton.Enabled));
			}
		}

		[Fact]
		public void ClosingStopsThreadsAndClosesPort() {
			using (var program = new ConnectedHarness()) {
				// A calibration under way is stopped first.
				program.Click(program.view.beginCalibrationButton);
				program.WaitForStatus("Calibration has begun.");
				Thread.Sleep(700);
				// Closing during calibration ends it in FocuserStandIn and closes the port, and no
				// commands arrive afterwards, so polling has stopped.
				Assert.True(program.Close());
				Assert.False(program.focuser.Read(m => m.calibrating));
				Assert.False(PortMaster.IsPortOpen());
				int count = program.focuser.received.Count;
				Thread.Sleep(1000);
				Assert.Equal(count, program.focuser.received.Count);
			}
		}
	}
}
