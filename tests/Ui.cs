using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// The forms share one message loop a thread and the stand-in host keeps its changes for the whole run.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace csgui.Tests
{
	/// <summary>
	/// Drives the program's forms as a user would: private handlers and fields are reached by reflection,
	/// the message loop is pumped on the test's thread, and a modal dialog is answered from a timer that
	/// ticks inside its loop.
	/// </summary>
	static class Ui
	{
		public static readonly string Folder = AppDomain.CurrentDomain.BaseDirectory;

		static Ui()
		{
			// The program writes svpmDiagDump.txt and starts tracing\tl.bat from its own folder; Mono finds
			// the script through PATH.
			Environment.CurrentDirectory = Folder;
			Environment.SetEnvironmentVariable("PATH", Path.Combine(Folder, "tracing") + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
			// A registry of the run's own, read by Mono and tl.bat, so tracing left enabled on the machine
			// changes nothing here.
			string registry = Path.Combine(Folder, "registry");
			if (Directory.Exists(registry))
			{
				Directory.Delete(registry, true);
			}
			Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", registry);
		}

		const BindingFlags Members = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

		public static T Get<T>(object target, string field)
		{
			return (T)target.GetType().GetField(field, Members).GetValue(target);
		}

		public static object Call(object target, string method, params object[] args)
		{
			return target.GetType().GetMethod(method, Members).Invoke(target, args);
		}

		public static void WaitFor(Func<bool> condition, int seconds = 20)
		{
			DateTime end = DateTime.Now.AddSeconds(seconds);
			while (!condition())
			{
				Assert.True(DateTime.Now < end, "timed out waiting");
				Application.DoEvents();
				Thread.Sleep(20);
			}
		}

		/// <summary>
		/// Opens the main window as Main does and waits for the local host's three drives.
		/// </summary>
		public static SvpmMainForm ConnectedMainForm()
		{
			SvpmMainForm form = new SvpmMainForm();
			form.Show();
			WaitFor(() => Get<Label>(form, "lblNumTotalLogicalDrives").Text == "(3)" && Rows(form).Count == 3);
			return form;
		}

		/// <summary>
		/// The visible drive rows, top to bottom.
		/// </summary>
		public static List<LogicalDriveItem> Rows(SvpmMainForm form)
		{
			Panel panel = Get<Panel>(form, "panLogicalDrives");
			return panel.Controls.OfType<LogicalDriveItem>().Where(i => i.Visible && i.LogicalDrive != null).OrderBy(i => i.Top).ToList();
		}

		public static Point Center(LogicalDriveItem item, string rectangle)
		{
			Rectangle r = Get<Rectangle>(item, rectangle);
			return new Point(r.X + r.Width / 2, r.Y + r.Height / 2);
		}

		/// <summary>
		/// The centre of a path row's column, as OnPaint places it.
		/// </summary>
		public static Point PathCenter(LogicalDriveItem item, int path, string column)
		{
			Point p = Center(item, column);
			Rectangle list = Get<Rectangle>(item, "rectPathsList");
			return new Point(list.X + p.X, list.Y + 1 + path * Get<Size>(item, "sizePath").Height + p.Y);
		}

		public static void MouseDown(Control control, Point p)
		{
			Call(control, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0));
		}

		/// <summary>
		/// Moves the mouse to a point of a row and returns the tooltip it then has.
		/// </summary>
		public static string Hover(LogicalDriveItem item, Point p)
		{
			Call(item, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, p.X, p.Y, 0));
			ToolTip tip = Get<ToolTip>(item, "toolTip");
			return tip.Active ? tip.GetToolTip(item) : null;
		}

		/// <summary>
		/// Runs open, which shows a modal dialog of type T, and answers each such dialog with answer. A failed
		/// answer closes the dialog and is thrown here.
		/// </summary>
		public static void Answer<T>(Action open, Action<T> answer) where T : Form
		{
			Answer(open, f => f is T, f => answer((T)f));
		}

		public static void Answer(Action open, Func<Form, bool> match, Action<Form> answer)
		{
			Exception failure = null;
			List<Form> answered = new List<Form>();
			bool busy = false;
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
			timer.Interval = 50;
			timer.Tick += delegate
			{
				Form dialog = busy ? null : Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && match(f) && !answered.Contains(f));
				if (dialog == null)
				{
					return;
				}
				busy = true;
				answered.Add(dialog);
				try
				{
					answer(dialog);
				}
				catch (Exception e)
				{
					failure = failure ?? e;
					dialog.Close();
				}
				busy = false;
			};
			timer.Start();
			try
			{
				open();
			}
			finally
			{
				timer.Dispose();
			}
			if (failure != null)
			{
				ExceptionDispatchInfo.Capture(failure).Throw();
			}
			Assert.True(answered.Count > 0, "no dialog opened");
		}

		/// <summary>
		/// Runs open, which shows one message box or more, and returns their texts, one a line.
		/// </summary>
		public static string MessageBoxText(Action open)
		{
			List<string> texts = new List<string>();
			Answer(open, f => f.GetType().Name == "MessageBoxForm", box =>
			{
				texts.Add((string)box.GetType().GetField("msgbox_text", Members).GetValue(box));
				box.Close();
			});
			return string.Join("\n", texts);
		}
	}
}
