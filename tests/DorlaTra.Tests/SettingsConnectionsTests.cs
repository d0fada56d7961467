/*
 * Drives the connection settings' address box through key presses and text assignments, then
 * checks the text and selection that result.
 */
using System.Windows.Forms;
using Xunit;

namespace DorlaTra.Tests
{
	/// <summary>
	/// The IP address box of the connection settings edits the address a segment at a time and
	/// keeps it valid.
	/// </summary>
	public class SettingsConnectionsTests
	{
		private static TextBox AddressBox(string text, int selectionStart, int selectionLength)
		{
			TextBox box = Dialogs.Find<TextBox>(new Settings_Connections(), "txtIPAddress");
			box.Text = text;
			box.SelectionStart = selectionStart;
			box.SelectionLength = selectionLength;
			return box;
		}

		private static void Press(TextBox box, char key)
		{
			// The event is raised by name, OnKeyPress, as a typed key would raise it.
			Dialogs.Raise(box, "OnKeyPress", new KeyPressEventArgs(key));
		}

		[Fact]
		public void KeysReplaceASegmentMoveToTheNextAndDeleteWithinOne()
		{
			TextBox box = AddressBox("10.0.0.1", 0, 2);
			// With 10 selected, the 7 replaces the whole first segment.
			Press(box, '7');
			Assert.Equal("7.0.0.1", box.Text);

			box.SelectionStart = 0;
			// A dot moves the selection to the next segment, the single 0 at index 2.
			Press(box, '.');
			Assert.Equal(2, box.SelectionStart);
			Assert.Equal(1, box.SelectionLength);

			box = AddressBox("10.20.0.1", 5, 0);
			// Caret 5 sits just after 20, so backspace deletes only its 0.
			Press(box, '\b');
			Assert.Equal("10.2.0.1", box.Text);
		}

		[Fact]
		public void KeysAndPastesThatMakeNoAddressAreRefused()
		{
			TextBox box = AddressBox("250.0.0.1", 3, 0);
			// A 9 after 250 would make 2509, past 255, so the key is dropped.
			Press(box, '9');
			Assert.Equal("250.0.0.1", box.Text);
			Press(box, 'x');
			Assert.Equal("250.0.0.1", box.Text);

			box.Text = "not an address";
			Assert.Equal("250.0.0.1", box.Text);
			box.Text = "192.168.1.20";
			Assert.Equal("192.168.1.20", box.Text);
		}
	}
}
