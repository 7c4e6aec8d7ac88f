/*
 * Runs the program's own entry point on a background STA thread and waits for its main window to
 * appear with a handle. From then on, every control is reached through Invoke on that thread.
 * ConnectedHarness adds FocuserStandIn on a serial link and connects through the window's button.
 * Parallel tests are turned off because the tests share PortMaster's static state and the
 * application's open forms.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using FocuserCalibrationProgram.View;
using StandIns;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FocuserCalibrationProgram.Tests {
	/// <summary>
	/// Starts the program through its own Main on a UI thread and reaches its window.
	/// </summary>
	public class ProgramHarness : IDisposable {
		public CalibrateFocuserView view;
		private Thread _ui;

		public ProgramHarness() {
			_ui = new Thread(() => typeof(CalibrateFocuserView).Assembly.EntryPoint.Invoke(null, null));
			_ui.SetApartmentState(ApartmentState.STA);
			_ui.IsBackground = true;
			_ui.Start();
			// Invoke needs a window handle, so waiting only for the form to exist is not enough.
			Assert.True(WaitFor(() => (view = Application.OpenForms.OfType<CalibrateFocuserView>().FirstOrDefault()) != null && view.IsHandleCreated));
		}

		public T Ui<T>(Func<T> read) {
			return (T)view.Invoke(read);
		}

		public void Ui(Action action) {
			view.Invoke(action);
		}

		/// <summary>
		/// Setting the text and clicking happen in one UI call, so the click handler reads the new
		/// text.
		/// </summary>
		public void Click(Button button, string text = null, TextBox field = null) {
			Ui(() => { if (field != null) field.Text = text; button.PerformClick(); });
		}

		public string status { get { return Ui(() => view.statusLabel.Text); } }

		/// <summary>
		/// Polls every 50 ms; a condition that is already true returns at once, and a missed
		/// deadline returns false instead of throwing.
		/// </summary>
		public static bool WaitFor(Func<bool> condition, double seconds = 15) {
			var deadline = DateTime.Now.AddSeconds(seconds);
			while (!condition()) {
				if (DateTime.Now > deadline) return false;
				Thread.Sleep(50);
			}
			return true;
		}

		public void WaitForStatus(string start, double seconds = 15) {
			Assert.True(WaitFor(() => status.StartsWith(start), seconds), "status: " + status);
		}

		/// <summary>Closes the window as a user would; the program's Main then returns.</summary>
		public bool Close() {
			if (_ui.IsAlive) Ui(() => view.Close());
			// Gives up after ten seconds and reports whether the UI thread ended.
			return _ui.Join(10000);
		}

		public virtual void Dispose() {
			Close();
		}
	}

	/// <summary>
	/// The program connected to the focuser stand-in over its serial link.
	/// </summary>
	public class ConnectedHarness : ProgramHarness {
		public FocuserStandIn focuser;
		public string link;

		public ConnectedHarness(bool handController = false, byte backlash = 0) : base() {
			focuser = new FocuserStandIn(handController);
			focuser.Read(m => m.posBacklash = backlash);
			link = focuser.StartSerialLink();
			// On failure the object never reaches the caller's using block, so it is disposed here
			// before the exception is rethrown.
			try {
				Click(view.connectButton);
				WaitForStatus("Focuser has been detected on port ", 30);
			}
			catch {
				Dispose();
				throw;
			}
		}

		public override void Dispose() {
			base.Dispose();
			focuser.Dispose();
		}
	}
}
