using System;
using System.Windows.Forms;
using FocuserCalibrationProgram.Control;
using FocuserCalibrationProgram.View;

namespace FocuserCalibrationProgram {
	static class Program {
		/// <summary>
		/// The view is the context's main form, so closing it ends the program.
		/// </summary>
		[STAThread]
		static void Main() {
			Application.EnableVisualStyles();
			var view = new CalibrateFocuserView();
			var program = new CalibrateFocuserProgram(view);
			program.MainForm = view;
			Application.Run(program);
		}
	}
}
