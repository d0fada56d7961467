using System;
using System.Drawing;
using System.Windows.Forms;

namespace DorlaTra
{
	/// <summary>
	/// Base for modal settings dialogs that load from either a device or a report configuration;
	/// exactly one of the two is set per showing, and the device takes precedence wherever both are
	/// checked.
	/// </summary>
	public class BaseForm : System.Windows.Forms.Form
	{
		private Form maskedParentForm = null;
		private TrackedDevice device = null;
		private ReportConfiguration report = null;

		protected virtual void LoadFormData(TrackedDevice device) {}	
		protected virtual void SaveFormData(TrackedDevice device) {}

		protected virtual void LoadFormData(ReportConfiguration report) {}	
		protected virtual void SaveFormData(ReportConfiguration report) {}

		public void ShowWithMask(System.Windows.Forms.Form parentForm, ReportConfiguration report) {
			this.internalShowWithMask(parentForm, null, report);
		}

		public void ShowWithMask(System.Windows.Forms.Form parentForm, TrackedDevice device)
		{
			this.internalShowWithMask(parentForm, device, null);	
		}

		private void internalShowWithMask(System.Windows.Forms.Form parentForm, TrackedDevice device, ReportConfiguration report)
		{
			// Stays false unless loading finishes without throwing, so the dialog is only shown
			// modally after a good load.
			bool loadSucceeded = false;

			maskedParentForm = parentForm;

			this.device = device;
			this.report = report;

			// Compensate for title bar
			int borderWidth = Convert.ToInt32(System.Math.Ceiling(
				(parentForm.Width - parentForm.ClientSize.Width) / 2.0));
			// Outer height minus client height covers the title bar plus the bottom border; less
			// the border, the mask is placed at the top of the client area.
			int titleBarHeight = parentForm.Height - parentForm.ClientSize.Height - borderWidth;

			// Owner property disables *this* form, so we need to temporarily set it to the mask, 
			// so that it becomes disabled instead, and then to reset it only after the modal
			// dialog has been closed.
			MaskForm currentMask = MaskForm.Current;
			// Must be set before the mask is shown, so the mask rather than the parent becomes the
			// owner that stays disabled while this dialog is up.
			this.Owner = currentMask;
			currentMask.Location = new Point(
				parentForm.Location.X + borderWidth, 
				parentForm.Location.Y + titleBarHeight);
			currentMask.SizeToFit(parentForm.ClientSize);
			currentMask.ShowStatus("Loading...");
			// Owning the mask from the parent keeps it above the parent and moving with it.
			currentMask.Owner = parentForm;
			currentMask.Show();
			// Forces a repaint so "Loading..." is visible during the load, which blocks the UI
			// thread.
			currentMask.Refresh();
			currentMask.Activate();

			try 
			{					
				// With neither source given there is nothing to load; the user is told and the
				// dialog closes without being shown.
				if (device != null || report != null)
				{
					if (device != null)
						this.LoadFormData(device);
					else
						this.LoadFormData(report);
					currentMask.HideStatus();
					loadSucceeded = true;
				}
				else
					MessageBox.Show("Unable to load the device.");
			}
			catch (System.ApplicationException AppEx) {
				currentMask.HideStatus();
				MessageBox.Show(AppEx.Message);
			}
			catch (System.Exception Ex) 
			{
				currentMask.HideStatus();
				if (this.device != null)
					MessageBox.Show(String.Format("Unable to load settings from the device. Please ensure that the device is connected. ({0})", Ex.Message));
				else
					MessageBox.Show(String.Format("Unable to load settings. ({0})", Ex.Message));
			}

			if (loadSucceeded)
			{
				// Blocks until the dialog closes; the FormClosed handler then hides the mask. The
				// mask is handed over so that it stays the owner whichever window is active.
				this.ShowDialog(currentMask);
			}
			else
			{
				// A dialog that was never shown may not raise FormClosed, so the mask is hidden
				// through the direct cleanup call.
				this.CloseWithError(null);
			}
		}

		protected void CloseWithError(string errorMessage)
		{
			if (! String.IsNullOrEmpty(errorMessage))
				MessageBox.Show(errorMessage);
			if (maskedParentForm != null)
				maskedParentForm.Activate();
			// Note that calling Close and Dispose are the same:
			this.Close();
			// Take care of the rest of the object cleanup now:
			OnBaseFormClosed(null, null);
		}

		public void btnSave_Click(object sender, System.EventArgs e)
		{
			bool saveSucceeded = false;
			// Assumes the owner is still the mask set when showing; this handler only works after
			// ShowWithMask.
			MaskForm currentMask = (MaskForm)this.Owner;
			try 
			{
				if (this.device != null || this.report != null)
				{
					currentMask.ShowStatus("Saving...");
					currentMask.Refresh();
					// Disabling the form blocks a second click while the blocking save runs.
					this.Enabled = false;
					if (this.device != null)
						this.SaveFormData(this.device);
					else
						this.SaveFormData(this.report);
					currentMask.HideStatus();
					this.Enabled = true;
					saveSucceeded = true;
				}
				else
					MessageBox.Show("Unable to load the device");
			}
			catch (System.Exception Ex)
			{
				// Re-enable before the message box so the dialog stays usable after a failed save.
				this.Enabled = true;
				currentMask.HideStatus();
				if (device != null)
					MessageBox.Show(string.Format("Unable to save settings to the device. Please ensure that the device is connected. ({0})", Ex.Message));
				else
					MessageBox.Show(string.Format("Unable to save settings. ({0})", Ex.Message));
			}
			if (saveSucceeded)
				this.Close();
		}

		/// <summary>
		/// Same as save but keeps the dialog open so more edits can follow.
		/// </summary>
		public void btnApply_Click(object sender, System.EventArgs e)
		{
			MaskForm currentMask = (MaskForm)this.Owner;
			try 
			{
				if (this.device != null || this.report != null)
				{
					currentMask.ShowStatus("Saving...");
					currentMask.Refresh();
					this.Enabled = false;
					if (this.device != null)
						this.SaveFormData(this.device);
					else
						this.SaveFormData(this.report);
					currentMask.HideStatus();
					this.Enabled = true;
				}
				else
					MessageBox.Show("Unable to load the device");
			}
			catch (System.Exception Ex)
			{
				this.Enabled = true;
				currentMask.HideStatus();
				if (device != null)
					MessageBox.Show(string.Format("Unable to save settings to the device. Please ensure that the device is connected. ({0})", Ex.Message));
				else
					MessageBox.Show(string.Format("Unable to save settings. ({0})", Ex.Message));
			}
		}

		/// <summary>
		/// Hides the shared mask and drops references so a reused dialog cannot save to a stale
		/// device.
		/// </summary>
		public void OnBaseFormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
		{
			maskedParentForm = null;
			device = null;
			report = null;
			MaskForm.Current.Hide();
		}

		/// <summary>
		/// Also hides the mask when the dialog becomes invisible without closing.
		/// </summary>
		public void OnBaseFormVisibleChanged(object sender, System.EventArgs e)
		{
			if (!this.Visible)
				MaskForm.Current.Hide();
		}

		public void btnCancel_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}
	}
}
