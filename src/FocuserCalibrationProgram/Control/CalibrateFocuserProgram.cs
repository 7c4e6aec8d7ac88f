/*
 * Runs the focuser calibration window: UI events only store their arguments in shared fields and
 * queue a command, and one loop thread carries each queued command to the focuser in order.
 * Connecting starts a thread that probes every serial port, first directly on the aux bus, then
 * through a hand controller; on success it starts the loop and a poller that queues a status
 * update every half second. Fields such as the slew rate and goto target are written on the UI
 * thread and read later by the loop, so a command sends whatever its field holds when dequeued.
 */
using System;
using System.Collections.Concurrent;
using System.IO.Ports;
using System.Linq;
using System.Windows.Forms;
using System.Threading;
using FocuserCalibrationProgram.View;
using BeldaRix.Communication;
using BeldaRix.DataTypes;
using System.Timers;

namespace FocuserCalibrationProgram.Control {
	public class CalibrateFocuserProgram : ApplicationContext {
		private FocuserCommunicator _focuser = null;
		public CalibrateFocuserView _view = null;
		private Thread _PositionMonitor = null;
		private Thread _connectionThread = null;
		private Thread _loopThread = null;
		private AuxableBus _bus = null;
		private bool _calibrationEnabled = false;
		/// <summary>
		/// Set while the focuser heads to the point 500 steps below the goto target; status updates
		/// then send the final goto.
		/// </summary>
		private bool _waitingFinalGoto = false;
		private int _slewRate = 0;
		private int _backlashValue = 0;

		private enum COMMAND { SLEW, GOTO, ENABLE_CALIBRATE, SET_BACKLASH, UPDATE_STATUS};

		private ConcurrentQueue<COMMAND> _commands = new ConcurrentQueue<COMMAND>();

		private int _gotoPosition = 0;

		public CalibrateFocuserProgram( CalibrateFocuserView view ) {
			_view = view;

			_view.ConnectClicked += _ConnectToFocuser;
			_view.FormClosing += ((object e, FormClosingEventArgs o) => { _ShutDownThreads(); });
			_view.BeginCalibration += () => { _calibrationEnabled = true; _commands.Enqueue(COMMAND.ENABLE_CALIBRATE); };
			_view.ForceStopCalibration += () => { _calibrationEnabled = false; _commands.Enqueue(COMMAND.ENABLE_CALIBRATE); };
			// Rates are offset by 6 and signed for direction: rate 3 positive gives 9, negative
			// -9.
			_view.SlewClicked += (bool isPos, int rate) => { _slewRate = isPos ? rate + 6 : -(rate + 6); _commands.Enqueue(COMMAND.SLEW); };
			_view.GotoPosition += (int position) => { _gotoPosition = position; _commands.Enqueue(COMMAND.GOTO); };
			// Zero reads as negative direction with rate 0 in the loop.
			_view.SlewStop += () => { _slewRate = 0; _commands.Enqueue(COMMAND.SLEW); };
			_view.SetBacklash += (int value) => { _backlashValue = value; _commands.Enqueue(COMMAND.SET_BACKLASH); };

			_view.SetConnected(false);
			
			_view.ReportStatus("Welcome to the JalbeNia program!\nPlease verify that your focuser is either connected via USB or that the focuser is connected via an Aux connection and that a hand-controller is plugged into the mount and connected to the PC via the bottom port.");
		}

		private void _AutoDetectAndConnect() {
			bool detected = false;

			var ports = SerialPort.GetPortNames();

			_view.ReportStatus("Attempting to detect focuser");

			// The first pass at 19200 baud talks to the aux bus directly; each try closes the port
			// the previous one opened, and the loop stops at the first port that answers.
			for (int i = 0; i < ports.Count() && !detected; ++i) {
				PortMaster.ClosePort();
				if (PortMaster.OpenComPort(ports[i], 19200)) {
					_bus = new AuxBus(PortMaster.GetPort());
					_focuser = new FocuserCommunicator(new AuxCommunicator(_bus));
					detected = _focuser.Connect();
				}
			}

			// The second pass at 9600 baud goes through a hand controller with a one-second
			// timeout.
			for (int i = 0; i < ports.Count() && !detected; ++i) {
				PortMaster.ClosePort();
				if (PortMaster.OpenComPort(ports[i], 9600)) {
					_bus = new BackOfHcBus(PortMaster.GetPort());
					_focuser = new FocuserCommunicator(new AuxCommunicator(_bus));
					_focuser.SetTimeOut(new TimeSpan(0, 0, 1));
					detected = _focuser.Connect();
				}
			}

			// The threads start only after a successful connect, since they use _focuser and the
			// open port.
			if (detected) {
				_view.SetConnected(true);
				_view.SetCalibrationEnabled(true);
				_view.SetBacklashValue(_focuser.GetBacklash());
				_PositionMonitor = new Thread(_PositionMonitorThread);
				_PositionMonitor.Start();
				_loopThread = new Thread(_Loop);
				_loopThread.Start();
				_view.ReportStatus("Focuser has been detected on port " + PortMaster.GetPort().name);
			} else {
				_view.ReportStatus("Focuser not detected. Please verify that the focuser is properly connected.");
				PortMaster.ClosePort();
			}
		}

		private void _ConnectToFocuser() {
			_waitingFinalGoto = false;
			// Probing runs on its own thread so the window stays responsive.
			_connectionThread = new Thread(_AutoDetectAndConnect);
			_connectionThread.Start();
		}

		/// <summary>
		/// Sends a calibration stop first: the loop takes it off the queue and is given 250 ms to
		/// pass it to the focuser before the threads are aborted; on the loop thread itself it is
		/// passed on here. The port is closed before the loop thread, which may be the caller, is
		/// aborted.
		/// </summary>
		private void _ShutDownThreads() {
			_calibrationEnabled = false;
			_commands.Enqueue(COMMAND.ENABLE_CALIBRATE);
			if (Thread.CurrentThread == _loopThread) _focuser.EnableCalibration(false);
			else while (_loopThread != null && _loopThread.IsAlive && _commands.Contains(COMMAND.ENABLE_CALIBRATE)) Thread.Sleep(10);
			Thread.Sleep(250);
			if (_PositionMonitor != null && _PositionMonitor.IsAlive) _PositionMonitor.Abort();
			if (_connectionThread != null && _connectionThread.IsAlive) _connectionThread.Abort();
			if (PortMaster.IsPortOpen()) PortMaster.ClosePort();
			if (_loopThread != null && _loopThread.IsAlive) _loopThread.Abort();
		}

		/// <summary>
		/// Produces a status poll every 500 ms, unless one is still waiting in the queue, so polls
		/// never pile up when the loop handles them more slowly.
		/// </summary>
		private void _PositionMonitorThread() {
			while (true) {
				if (!_commands.Contains(COMMAND.UPDATE_STATUS)) _commands.Enqueue(COMMAND.UPDATE_STATUS);
				Thread.Sleep(500);
			}
		}

		private void _Disconnect() {
			_view.SetConnected(false);
			_view.SetCalibrationEnabled(false);
			_view.ReportStatus("Communication with the focuser has been lost!\nPlease verify that your focuser is still connected and attempt to re-connect.");
			// Called from the loop thread, so this ends with the loop aborting itself.
			_ShutDownThreads();
		}

		private void _Loop() {
			while (true) {
				COMMAND nextCommand;

				if (_commands.TryDequeue(out nextCommand)) {
					switch (nextCommand) {
						case COMMAND.SLEW:
							var dir = _slewRate > 0 ? FocuserCommunicator.DIRECTION.POS : FocuserCommunicator.DIRECTION.NEG;
							_focuser.Slew(dir, Math.Abs(_slewRate));
							// A manual slew cancels a pending final goto step.
							_waitingFinalGoto = false;
							break;

						case COMMAND.GOTO:
							int pos;
							var focusPos = _focuser.GetPosition();
							if (focusPos.isValid) {
								pos = focusPos.value;
								// The final approach comes from below: target 10000 from 12000 or
								// 9600 goes first to 9500 and later to 10000, while from 8000 it
								// goes straight to 10000.
								if (pos < _gotoPosition - 500) {
									_focuser.Goto(_gotoPosition);
								} else {
									_focuser.Goto(_gotoPosition - 500);
									_waitingFinalGoto = true;
								}

								_view.ReportStatus("Focuser slewing to position " + _gotoPosition);
							} else {
								// An invalid reply is taken as a lost link; _Disconnect aborts
								// this loop thread.
								_Disconnect();
							}
							break;

						case COMMAND.ENABLE_CALIBRATE:
							if (_calibrationEnabled) {
								_focuser.EnableCalibration(true);
								_view.SetCalibrationEnabled(false);
								_view.ReportStatus("Calibration has begun. The focuser will now slew from one limit to the next and store their locations. The process can take 2 - 5 minutes.");
							} else {
								_focuser.EnableCalibration(false);
								_view.SetCalibrationEnabled(true);
								_view.ReportStatus("Calibration has been ended");
								_view.SetProgress(0);
							}
							break;

						case COMMAND.SET_BACKLASH:
							_focuser.SetBacklash(_backlashValue);
							break;

						case COMMAND.UPDATE_STATUS: //1/2s refresh
							var position = _focuser.GetPosition();
							if (position.isValid) {
								// A zero position skips the final goto check and calibration
								// progress for this poll.
								if (position.value == 0) {
									break;
								}
								_view.SetPosition(position.value);
							} else
								_Disconnect();

							// Second step of the two-step goto started in the GOTO case.
							if (_waitingFinalGoto) {
								var ret = _focuser.IsGotoOver();
								if (ret.isValid && ret.value) {
									_focuser.Goto(_gotoPosition);
									_waitingFinalGoto = false;
								}
							}

							if (_calibrationEnabled) {
								// Waits a second before each calibration check, holding up every
								// queued command meanwhile.
								Thread.Sleep(1000);
								if (_focuser.IsCalibrated()) {
									_calibrationEnabled = false;
									_view.SetCalibrationEnabled(true);
									_view.ReportStatus("Calibration has been completed!");
									_view.SetProgress(100);
								} else {
									var steps = _focuser.GetCalibrationStep();
									// Step counts are clamped to 12; step 6 shows 50%, and
									// negative counts leave progress unchanged.
									if (steps > 12) steps = 12;
									if (steps >= 0)
										_view.SetProgress((steps * 100) / 12);
								}
							}
							break;
					}
				}
			}
		}
	}
}
