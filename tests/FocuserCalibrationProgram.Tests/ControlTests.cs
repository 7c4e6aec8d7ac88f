/*
 * Checks NumericTextBox's filtering, the branded buttons' colours following Enabled, and, through
 * ProgramHarness, that the view raises nothing for an empty field.
 */
using System.Windows.Forms;
using BeldaRix.CustomControls;
using FocuserCalibrationProgram.View;
using Xunit;

namespace FocuserCalibrationProgram.Tests {
	public class ControlTests {
		/// <summary>
		/// Exposes the protected OnKeyPress so a key can be pressed without a window; Handled true
		/// means the key was refused.
		/// </summary>
		private class Box : NumericTextBox {
			public bool Press(char key) {
				var e = new KeyPressEventArgs(key);
				OnKeyPress(e);
				return e.Handled;
			}
		}

		[Fact]
		public void NumericTextBoxTakesDigitsUpToMaxValue() {
			var box = new Box { MaxValue = 99, Text = "12" };
			Assert.False(box.Press('7'));
			Assert.False(box.Press('\b'));
			Assert.True(box.Press('a'));
			Assert.True(box.Press('-'));
			box.SelectionStart = 1;
			box.Press('5');
			// Assigned text over MaxValue is refused, leaving "12".
			box.Text = "152";
			Assert.Equal("12", box.Text);
			box.Text = "";
			Assert.Equal("", box.Text);
			box.Text = "99";
			Assert.Equal("99", box.Text);

			// Pasted or assigned text that is no number, or over the limit, leaves the last valid text.
			box.Text = "1\u00BD";
			// ½ is not a digit, so the assignment above was refused and "99" stays.
			Assert.Equal("99", box.Text);
			box.SelectionStart = 2;
			box.Press('1');
			box.Text = "";
			box.Text = "100";
			// With the field cleared, "100" is one over the limit, so the empty text stays.
			Assert.Equal("", box.Text);
		}

		[Fact]
		public void BrandedButtonsFollowEnabled() {
			var button = new DorrovanButton();
			var important = new DorrovanButtonImportant();
			Assert.Equal(DorrovanColors.ORANGE, button.BackColor);
			Assert.Equal(DorrovanColors.GREY, important.BackColor);
			button.Enabled = important.Enabled = false;
			Assert.Equal(DorrovanColors.DISABLED_ORANGE, button.BackColor);
			Assert.Equal(DorrovanColors.DISABLED_GREY, important.FlatAppearance.BorderColor);
			button.Enabled = important.Enabled = true;
			Assert.Equal(DorrovanColors.ORANGE, button.FlatAppearance.BorderColor);
			Assert.Equal(DorrovanColors.GREY, important.BackColor);
		}

		[Fact]
		public void ViewRaisesNoEventForAnEmptyField() {
			using (var program = new ProgramHarness()) {
				var view = program.view;
				int? target = null;
				view.GotoPosition += position => target = position;
				// SetConnected(true) makes sure focuserGroup, which holds the Goto button, is
				// enabled.
				program.Ui(() => view.SetConnected(true));
				program.Click(view.gotoButton, "", view.gotoBox);
				Assert.Null(target);
				program.Click(view.gotoButton, "1234", view.gotoBox);
				Assert.Equal(1234, target);
				program.Ui(() => view.SetConnected(false));
			}
		}
	}
}
