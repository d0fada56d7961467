/*
 * Current hands out a single gray, half-transparent overlay and builds a new one whenever the
 * previous one was disposed, so closing the mask does not break later calls. SizeToFit sets the
 * whole form size, which equals the client area because the form has no border. The status label
 * fills the form and starts hidden.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DorlaTra
{
	/// <summary>
	/// Borderless form laid over the client area of the main window while a settings dialog is up,
	/// showing what the dialog is doing ("Loading...", "Saving..."). There is one instance.
	/// </summary>
	public class MaskForm : System.Windows.Forms.Form
	{
		private static MaskForm current = null;
		private System.Windows.Forms.Label lblStatus;

		public static MaskForm Current
		{
			get
			{
				if (current == null || current.IsDisposed)
					current = new MaskForm();
				return current;
			}
		}

		private MaskForm()
		{
			InitializeComponent();
		}

		public void SizeToFit(Size clientSize)
		{
			this.Size = clientSize;
		}

		public void ShowStatus(string status)
		{
			lblStatus.Text = status;
			lblStatus.Visible = true;
		}

		public void HideStatus()
		{
			lblStatus.Visible = false;
		}

		#region Designer Code

		private void InitializeComponent()
		{
			this.lblStatus = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// lblStatus
			// 
			this.lblStatus.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lblStatus.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F);
			this.lblStatus.Name = "lblStatus";
			this.lblStatus.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.lblStatus.Visible = false;
			// 
			// MaskForm
			// 
			this.BackColor = System.Drawing.Color.Gray;
			this.ClientSize = new System.Drawing.Size(300, 200);
			this.Controls.Add(this.lblStatus);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "MaskForm";
			this.Opacity = 0.5;
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.ResumeLayout(false);
		}
		#endregion
	}
}
