using System;
using System.Configuration;
using System.Globalization;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace DorlaTra.Tests
{
	/// <summary>
	/// Drives the program's windows as a user would: finds controls, raises their events and
	/// answers dialogs (message boxes included) that a click opens.
	/// </summary>
	public static class Dialogs
	{
		public static T Find<T>(Control form, string name) where T : Control
		{
			return (T)form.Controls.Find(name, true)[0];
		}

		/// <summary>
		/// Raises a control's event through its protected On... method, as a click or key does.
		/// </summary>
		public static void Raise(Control control, string onMethod, EventArgs e)
		{
			control.GetType().GetMethod(onMethod, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, new Type[] { e.GetType() }, null)
				.Invoke(control, new object[] { e });
		}

		public static void ClickLink(LinkLabel link)
		{
			Raise(link, "OnLinkClicked", new LinkLabelLinkClickedEventArgs(link.Links[0]));
		}

		/// <summary>
		/// Runs the action once a form of the named type (MessageBoxForm for a message box) is open;
		/// disposing the returned timer stops waiting.
		/// </summary>
		public static Timer WhenOpen(string typeName, Action<Form> action)
		{
			Timer timer = new Timer();
			timer.Interval = 100;
			timer.Tick += delegate
			{
				foreach (Form form in Application.OpenForms)
				{
					if (form.GetType().Name == typeName && form.Visible)
					{
						timer.Stop();
						timer.Dispose();
						action(form);
						return;
					}
				}
			};
			timer.Start();
			return timer;
		}

		/// <summary>
		/// Shows a settings dialog over a parent the way the main window does, runs the action
		/// once it has loaded, and returns when it closes.
		/// </summary>
		public static void ShowWithMask(BaseForm dialog, TrackedDevice device, Action action)
		{
			using (Form parent = new Form())
			{
				parent.Show();
				dialog.Shown += delegate { action(); };
				dialog.ShowWithMask(parent, device);
			}
		}

		public static void ShowWithMask(BaseForm dialog, ReportConfiguration report, Action action)
		{
			using (Form parent = new Form())
			{
				parent.Show();
				dialog.Shown += delegate { action(); };
				dialog.ShowWithMask(parent, report);
			}
		}

		/// <summary>
		/// Shows a settings dialog as above, but from the program's message loop with the parent
		/// reported active (the root window's _NET_ACTIVE_WINDOW), as a window manager does.
		/// </summary>
		public static void ShowWithMaskOverActiveParent(BaseForm dialog, TrackedDevice device, Action action)
		{
			using (Form parent = new Form())
			{
				parent.Shown += delegate
				{
					IntPtr display = XOpenDisplay(IntPtr.Zero);
					IntPtr activeWindow = XInternAtom(display, "_NET_ACTIVE_WINDOW", false);
					IntPtr window = parent.Handle;
					// Type 33 is XA_WINDOW, mode 0 replaces the value
					XChangeProperty(display, XDefaultRootWindow(display), activeWindow, (IntPtr)33, 32, 0, ref window, 1);
					XSync(display, false);
					try
					{
						dialog.Shown += delegate { action(); };
						dialog.ShowWithMask(parent, device);
					}
					finally
					{
						XDeleteProperty(display, XDefaultRootWindow(display), activeWindow);
						XCloseDisplay(display);
						parent.Close();
					}
				};
				Application.Run(parent);
			}
		}

		[DllImport("libX11")] private static extern IntPtr XOpenDisplay(IntPtr name);
		[DllImport("libX11")] private static extern IntPtr XDefaultRootWindow(IntPtr display);
		[DllImport("libX11")] private static extern IntPtr XInternAtom(IntPtr display, string name, bool onlyIfExists);
		[DllImport("libX11")] private static extern int XChangeProperty(IntPtr display, IntPtr window, IntPtr property, IntPtr type, int format, int mode, ref IntPtr data, int count);
		[DllImport("libX11")] private static extern int XDeleteProperty(IntPtr display, IntPtr window, IntPtr property);
		[DllImport("libX11")] private static extern int XSync(IntPtr display, bool discard);
		[DllImport("libX11")] private static extern int XCloseDisplay(IntPtr display);

		/// <summary>
		/// Answers the message boxes that a failed load or save shows, closing the dialog too, so
		/// that such a failure ends the test instead of waiting; disposing the timer stops it.
		/// </summary>
		public static Timer WhenRefused(Form dialog)
		{
			return WhenOpen("MessageBoxForm", delegate(Form box)
			{
				box.DialogResult = DialogResult.OK;
				dialog.DialogResult = DialogResult.Cancel;
			});
		}

		/// <summary>
		/// Runs the action with the regional format of one culture and the display language of
		/// another, as on a machine set up that way.
		/// </summary>
		public static void InCultures(string culture, string uiCulture, Action action)
		{
			System.Threading.Thread thread = System.Threading.Thread.CurrentThread;
			CultureInfo previous = thread.CurrentCulture;
			CultureInfo previousUI = thread.CurrentUICulture;
			thread.CurrentCulture = new CultureInfo(culture);
			thread.CurrentUICulture = new CultureInfo(uiCulture);
			try
			{
				action();
			}
			finally
			{
				thread.CurrentCulture = previous;
				thread.CurrentUICulture = previousUI;
			}
		}

		/// <summary>
		/// Discovery goes to this machine (127.0.0.9), never to the multicast address.
		/// </summary>
		public static void PointDiscoveryAtThisMachine()
		{
			Settings["DiscoveryAddress"] = "127.0.0.9";
		}

		/// <summary>
		/// The program's settings, which tests change in memory only.
		/// </summary>
		public static ApplicationSettingsBase Settings
		{
			get { return (ApplicationSettingsBase)typeof(DeviceManager).Assembly.GetType("DorlaTra.Properties.Settings").GetProperty("Default").GetValue(null, null); }
		}
	}
}
