/*
 * Builds the main window in code and turns its buttons into the public events. Connect, Begin
 * calibration, Stop calibration and Stop raise theirs directly. Slew +, Slew -, Goto and Set
 * backlash first parse their numeric field and raise nothing when that fails. The Set and Report
 * methods go through _OnUiThread, which runs a change at once on the window's thread or else posts
 * it with BeginInvoke, so a caller on another thread returns before the window shows it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using BeldaRix.CustomControls;

namespace FocuserCalibrationProgram.View {
	/// <summary>
	/// Main window. It only raises events for CalibrateFocuserProgram and shows what it reports;
	/// the report methods may be called from any thread and run on the window's own thread.
	/// </summary>
	public class CalibrateFocuserView : Form {
		/// <summary>
		/// Each event is raised on the window's thread from a click handler, and a click with no
		/// subscriber does nothing.
		/// </summary>
		public event Action ConnectClicked;
		public event Action BeginCalibration;
		public event Action ForceStopCalibration;
		public event Action SlewStop;
		/// <summary>
		/// The bool is true for Slew + and false for Slew -, and the int is the field's value as
		/// typed, so 2 in the field with Slew + raises (true, 2).
		/// </summary>
		public event Action<bool, int> SlewClicked;
		public event Action<int> GotoPosition;
		public event Action<int> SetBacklash;

		internal Label statusLabel = new Label { Location = new Point(12, 12), Size = new Size(496, 90) };
		internal DorrovanButtonImportant connectButton = new DorrovanButtonImportant { Text = "Connect", Location = new Point(12, 108), Size = new Size(496, 32) };
		/// <summary>
		/// Disabling this group disables every control inside it whatever its own Enabled says,
		/// which is how SetConnected locks the slew, goto, backlash and calibration controls at
		/// once.
		/// </summary>
		internal GroupBox focuserGroup = new GroupBox { Text = "Focuser", Location = new Point(12, 148), Size = new Size(496, 210) };
		internal Label positionLabel = new Label { Text = "Position: -", Location = new Point(10, 24), Size = new Size(470, 20) };
		// Slew rates run 0 to 9 and the program sends rate + 6, so the field takes 0 to 3.
		internal NumericTextBox slewRateBox = new NumericTextBox { MaxValue = 3, Text = "3", Location = new Point(120, 52), Size = new Size(60, 24) };
		internal DorrovanButton slewPosButton = new DorrovanButton { Text = "Slew +", Location = new Point(190, 50), Size = new Size(90, 28) };
		internal DorrovanButton slewNegButton = new DorrovanButton { Text = "Slew -", Location = new Point(286, 50), Size = new Size(90, 28) };
		internal DorrovanButton slewStopButton = new DorrovanButton { Text = "Stop", Location = new Point(382, 50), Size = new Size(90, 28) };
		// Positions are 24 bits wide.
		internal NumericTextBox gotoBox = new NumericTextBox { MaxValue = 0xFFFFFF, Location = new Point(120, 88), Size = new Size(160, 24) };
		internal DorrovanButton gotoButton = new DorrovanButton { Text = "Goto", Location = new Point(286, 86), Size = new Size(186, 28) };
		// SET_POS_BACKLASH takes 0 to 99.
		internal NumericTextBox backlashBox = new NumericTextBox { MaxValue = 99, Location = new Point(120, 124), Size = new Size(160, 24) };
		internal DorrovanButton setBacklashButton = new DorrovanButton { Text = "Set backlash", Location = new Point(286, 122), Size = new Size(186, 28) };
		internal DorrovanButton beginCalibrationButton = new DorrovanButton { Text = "Begin calibration", Location = new Point(10, 164), Size = new Size(180, 28) };
		internal DorrovanButton stopCalibrationButton = new DorrovanButton { Text = "Stop calibration", Location = new Point(196, 164), Size = new Size(150, 28) };
		/// <summary>
		/// SetProgress writes its percent straight into Value, so the percent must stay within this
		/// 0 to 100 range.
		/// </summary>
		internal ProgressBar progressBar = new ProgressBar { Minimum = 0, Maximum = 100, Location = new Point(352, 166), Size = new Size(120, 24) };

		public CalibrateFocuserView() {
			Text = "Focuser Calibration";
			ClientSize = new Size(520, 370);
			FormBorderStyle = FormBorderStyle.FixedSingle;
			MaximizeBox = false;

			focuserGroup.Controls.AddRange(new System.Windows.Forms.Control[] {
				positionLabel,
				new Label { Text = "Slew rate", Location = new Point(10, 55), Size = new Size(100, 20) }, slewRateBox, slewPosButton, slewNegButton, slewStopButton,
				new Label { Text = "Position", Location = new Point(10, 91), Size = new Size(100, 20) }, gotoBox, gotoButton,
				new Label { Text = "Backlash", Location = new Point(10, 127), Size = new Size(100, 20) }, backlashBox, setBacklashButton,
				beginCalibrationButton, stopCalibrationButton, progressBar });
			Controls.AddRange(new System.Windows.Forms.Control[] { statusLabel, connectButton, focuserGroup });

			connectButton.Click += (s, e) => ConnectClicked?.Invoke();
			beginCalibrationButton.Click += (s, e) => BeginCalibration?.Invoke();
			stopCalibrationButton.Click += (s, e) => ForceStopCalibration?.Invoke();
			slewStopButton.Click += (s, e) => SlewStop?.Invoke();
			slewPosButton.Click += (s, e) => _WithValue(slewRateBox, rate => SlewClicked?.Invoke(true, rate));
			slewNegButton.Click += (s, e) => _WithValue(slewRateBox, rate => SlewClicked?.Invoke(false, rate));
			gotoButton.Click += (s, e) => _WithValue(gotoBox, position => GotoPosition?.Invoke(position));
			setBacklashButton.Click += (s, e) => _WithValue(backlashBox, value => SetBacklash?.Invoke(value));
		}

		/// <summary>
		/// The focuser's controls are usable only when connected, Connect only when not.
		/// </summary>
		public void SetConnected(bool connected) {
			_OnUiThread(() => { focuserGroup.Enabled = connected; connectButton.Enabled = !connected; });
		}

		public void SetCalibrationEnabled(bool enabled) {
			// After a call exactly one of Begin and Stop calibration is enabled, though while
			// focuserGroup is disabled neither can be used.
			_OnUiThread(() => { beginCalibrationButton.Enabled = enabled; stopCalibrationButton.Enabled = !enabled; });
		}

		public void ReportStatus(string status) {
			_OnUiThread(() => statusLabel.Text = status);
		}

		public void SetPosition(int position) {
			_OnUiThread(() => positionLabel.Text = "Position: " + position);
		}

		public void SetBacklashValue(int value) {
			// backlashBox refuses text above its limit of 99 (ControlTests shows that a refused
			// value keeps the old text), so a larger value leaves the field unchanged.
			_OnUiThread(() => backlashBox.Text = value.ToString());
		}

		public void SetProgress(int percent) {
			// A percent outside 0 to 100 makes the ProgressBar throw, and when the change was
			// posted from another thread the exception comes up on the window's thread, not in the
			// caller.
			_OnUiThread(() => progressBar.Value = percent);
		}

		/// <summary>
		/// An empty field raises no event.
		/// </summary>
		private static void _WithValue(NumericTextBox box, Action<int> action) {
			int value;
			// TryParse fails on empty text, so an empty Goto field raises no GotoPosition, while
			// "1234" passes 1234 to the action.
			if (int.TryParse(box.Text, out value)) action(value);
		}

		private void _OnUiThread(Action action) {
			// BeginInvoke only queues the action, so posted changes apply later in the order they
			// were posted and the caller never waits for the window.
			if (InvokeRequired) BeginInvoke(action);
			else action();
		}
	}
}
