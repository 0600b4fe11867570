/*
 * Exercises the main window against the host the run provides, which has three drives. Each test
 * opens the form, pumps its message loop until asynchronous results arrive, and reads private
 * labels, rows and rectangles by reflection through Ui. Ui.Rows orders the visible drive rows by
 * Top, so index 0 is the top row. Dialogs that link handlers open modally are answered from
 * Ui.Answer's timer while their loop runs. Each test closes its form except the close-button test,
 * which waits for the form to hide.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace csgui.Tests
{
	public class MainWindowTests
	{
		[Fact]
		public void MainWindowConnectsToTheLocalHostAndPaintsItsBoxes()
		{
			SvpmMainForm form = new SvpmMainForm();
			Assert.Equal(VersionInfo.SvpmProductName, form.Text);
			Assert.Equal("Connecting...", Ui.Get<Label>(form, "lblMessageTitle").Text);
			Assert.Equal((@"\\" + Environment.MachineName).ToLower(), Ui.Get<Label>(form, "lblHostName").Text);
			form.Show();
			// Drive rows appear only after the form is shown, so the loop is pumped until all
			// three exist.
			Ui.WaitFor(() => Ui.Rows(form).Count == 3);

			// Walks the control tree breadth first: the index loop reads the list's count on each
			// pass, so controls added during the walk are reached too, while a foreach over the
			// same list would throw on the additions.
			List<Control> controls = new List<Control> { form };
			for (int i = 0; i < controls.Count; i++)
			{
				controls.AddRange(controls[i].Controls.Cast<Control>());
			}
			// Drawing each grouper into a bitmap runs its paint code, and the test fails if that
			// throws.
			foreach (GradientBox.Grouper grouper in controls.OfType<GradientBox.Grouper>())
			{
				using (Bitmap bitmap = new Bitmap(grouper.Width, grouper.Height))
				{
					grouper.DrawToBitmap(bitmap, new Rectangle(Point.Empty, grouper.Size));
				}
			}
			form.Close();
		}

		[Fact]
		public void DriveListShowsTheHostsDrivesSortedByDiskIndex()
		{
			SvpmMainForm form = Ui.ConnectedMainForm();
			List<LogicalDriveItem> rows = Ui.Rows(form);
			Assert.Equal(new[] { "1", "2", "3" }, rows.Select(r => r.LogicalDrive.diskIndex));
			// Row colours alternate by position, starting with Gainsboro at the top.
			Assert.Equal(new[] { Color.Gainsboro, Color.WhiteSmoke, Color.Gainsboro }, rows.Select(r => r.BackColor));

			// Each drive joins the driver's classes and Win32_DiskDrive through its serial number.
			MpioWmiLogicalDrive disk1 = rows[0].LogicalDrive;
			Assert.Equal("600D023100A1B2C4", disk1.SerialNumber);
			Assert.Equal("1500000000", disk1.size);
			Assert.Equal(4, disk1.paths.Length);
			Assert.Equal("1", disk1.ReservationsInUse);
			Assert.Equal("MPIO Disk1", disk1.DeviceName);
			// A controller number or port of 255 is unknown.
			Assert.Equal("?", rows[2].LogicalDrive.paths[2].ControllerNumber);

			// Volumes come from the partitions of each logical disk, rates from two counter samples.
			Ui.WaitFor(() => Ui.Rows(form)[0].LogicalDrive.volumeIds == "F: G:" && Ui.Rows(form)[2].LogicalDrive.volumeIds == "-");
			// Volumes and rates fill in after the rows appear, so each is awaited before it is
			// read.
			Ui.WaitFor(() => Ui.Rows(form)[1].LogicalDrive.perfInfo.diskMBytesPerSec == "12");
			Assert.InRange(int.Parse(Ui.Rows(form)[1].LogicalDrive.perfInfo.diskTransfersPerSec), 175, 185);
			Assert.Equal("3.4", Ui.Rows(form)[0].LogicalDrive.perfInfo.diskMBytesPerSec);
			form.Close();
		}

		[Fact]
		public void PlusBoxExpandsAndCollapsesARow()
		{
			SvpmMainForm form = Ui.ConnectedMainForm();
			List<LogicalDriveItem> rows = Ui.Rows(form);
			// The second row's top before expanding is the base for both shift checks.
			int below = rows[1].Top;

			Ui.Call(rows[0], "picExpandBox_MouseDown", null, null);
			// Expanding from 28 to 99 + 4 * 14 = 155 pixels pushes the row below down by 155 - 28
			// = 127.
			Assert.Equal(99 + 4 * 14, rows[0].Height);
			Assert.Equal(below + 99 + 4 * 14 - 28, rows[1].Top);

			// The expanded row paints its cluster icon and path table without an exception.
			StringWriter console = new StringWriter();
			TextWriter output = Console.Out;
			Console.SetOut(console);
			try
			{
				using (Bitmap bitmap = new Bitmap(rows[0].Width, rows[0].Height))
				{
					rows[0].DrawToBitmap(bitmap, new Rectangle(Point.Empty, rows[0].Size));
				}
			}
			finally
			{
				Console.SetOut(output);
			}
			Assert.DoesNotContain("Exception, paint", console.ToString());

			// A second click collapses the row to 28 and moves the row below back to where it
			// started.
			Ui.Call(rows[0], "picExpandBox_MouseDown", null, null);
			Assert.Equal(28, rows[0].Height);
			Assert.Equal(below, rows[1].Top);
			form.Close();
		}

		[Fact]
		public void HoveringARowShowsItsTooltips()
		{
			SvpmMainForm form = Ui.ConnectedMainForm();
			Ui.WaitFor(() => Ui.Rows(form)[0].LogicalDrive.volumeIds == "F: G:");
			LogicalDriveItem disk1 = Ui.Rows(form)[0];
			Ui.Call(disk1, "picExpandBox_MouseDown", null, null);

			Assert.Equal("Volumes: F: G:", Ui.Hover(disk1, Ui.Center(disk1, "rectVolumes")));
			LogicalDriveItem disk3 = Ui.Rows(form)[2];
			Assert.Equal("Volumes: None", Ui.Hover(disk3, Ui.Center(disk3, "rectVolumes")));
			Assert.Equal("Click to Modify Path Selection Policy", Ui.Hover(disk1, Ui.Center(disk1, "rectPathSelectionPolicy")));
			// Hovering the policy rectangle also switches the row's cursor to a hand.
			Assert.Equal(Cursors.Hand, disk1.Cursor);
			Assert.Equal("This logical drive is being used in a Cluster environment", Ui.Hover(disk1, Ui.Center(disk1, "rectCluster")));
			LogicalDriveItem disk2 = Ui.Rows(form)[1];
			// Hover returns null when the tooltip is inactive, as it is over disk2's cluster
			// rectangle.
			Assert.Null(Ui.Hover(disk2, Ui.Center(disk2, "rectCluster")));
			Assert.Equal("Upper Controller, Left Port", Ui.Hover(disk1, Ui.PathCenter(disk1, 0, "rectPathController")));
			// Takes the first path whose PreferredPath is 0. Its preferred column offers to make
			// it preferred, naming its SCSI address as port:path:target:lun and its controller and
			// port locations.
			int path = Array.FindIndex(disk1.LogicalDrive.paths, p => p.PreferredPath == "0");
			MpioWmiPath other = disk1.LogicalDrive.paths[path];
			Assert.Equal("Set preferred path to: " + other.ScsiPortNumber + ":" + other.ScsiPathId + ":" + other.ScsiTargetId + ":" + other.ScsiLun
				+ " [" + other.ControllerLocation + " Controller, " + other.PortLocation + " Port]", Ui.Hover(disk1, Ui.PathCenter(disk1, path, "rectPathPreferred")));
			// At this point the tooltip is off and the cursor is back to the default.
			Assert.Null(Ui.Hover(disk1, new Point(5, 45)));
			Assert.Equal(Cursors.Default, disk1.Cursor);
			form.Close();
		}

		[Fact]
		public void ChangeHostStartsASessionWithTheNamedHost()
		{
			SvpmMainForm form = Ui.ConnectedMainForm();
			Label title = Ui.Get<Label>(form, "lblMessageTitle");
			Label host = Ui.Get<Label>(form, "lblHostName");

			// Host names are lowered and given a leading \\ when they have none, so FileServer
			// shows as \\fileserver and nosuchhost as \\nosuchhost.
			ChangeHost(form, @"\\FileServer");
			Assert.Equal(@"\\fileserver", host.Text);
			// Each failure message arrives after the host label changes, so the title is awaited.
			Ui.WaitFor(() => title.Text == "Could Not Find " + VersionInfo.SvpmProductName);

			ChangeHost(form, "nosuchhost");
			Assert.Equal(@"\\nosuchhost", host.Text);
			Ui.WaitFor(() => title.Text == "Could Not Connect");

			// Cancelling the dialog must keep the same session object and leave the host label
			// unchanged.
			MpioWmiInterface session = form.mpioInterface;
			Ui.Answer<SelectHostForm>(() => Ui.Call(form, "lnkChangeHost_LinkClicked", null, null),
				dialog => Ui.Get<Button>(dialog, "btnCancel").PerformClick());
			Assert.Same(session, form.mpioInterface);
			Assert.Equal(@"\\nosuchhost", host.Text);

			// An empty name returns to the local machine, which lists its three drives again.
			ChangeHost(form, "");
			Assert.Equal((@"\\" + Environment.MachineName).ToLower(), host.Text);
			Ui.WaitFor(() => Ui.Rows(form).Count == 3);
			form.Close();
		}

		/// <summary>
		/// Checks that the host dialog opens holding the current host label's text, then enters
		/// newHost and confirms with OK.
		/// </summary>
		private static void ChangeHost(SvpmMainForm form, string newHost)
		{
			string current = Ui.Get<Label>(form, "lblHostName").Text;
			Ui.Answer<SelectHostForm>(() => Ui.Call(form, "lnkChangeHost_LinkClicked", null, null), dialog =>
			{
				TextBox name = Ui.Get<TextBox>(dialog, "txtHostName");
				Assert.Equal(current, name.Text);
				name.Text = newHost;
				Ui.Get<Button>(dialog, "btnOk").PerformClick();
			});
		}

		/// <summary>
		/// The test waits for the window to hide after Close is clicked and does not call Close
		/// itself.
		/// </summary>
		[Fact]
		public void CloseButtonExitsTheProgram()
		{
			SvpmMainForm form = new SvpmMainForm();
			form.Show();
			Ui.Get<Button>(form, "btnClose").PerformClick();
			Ui.WaitFor(() => !form.Visible);
		}
	}
}
