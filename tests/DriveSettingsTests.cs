using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace csgui.Tests
{
	/// <summary>
	/// Rows are in disk index order, so [0], [1] and [2] are disks 1, 2 and 3.
	/// </summary>
	public class DriveSettingsTests
	{
		[Fact]
		public void PolicyDialogAppliesANewPolicyToTheDrive()
		{
			SvpmMainForm form = Ui.ConnectedMainForm();
			LogicalDriveItem disk3 = Ui.Rows(form)[2];
			string old = disk3.LogicalDrive.PathSelectionPolicy;
			// Picks the policy other than the current one, so the change shows whatever the start;
			// any policy besides these two yields RoundRobin.
			string chosen = old == MpioWmiInterface.RoundRobinString ? MpioWmiInterface.FailoverString : MpioWmiInterface.RoundRobinString;

			Ui.Answer<ModifyPathSelectionPolicyForm>(() => Ui.MouseDown(disk3, Ui.Center(disk3, "rectPathSelectionPolicy")), dialog =>
			{
				ComboBox policy = Ui.Get<ComboBox>(dialog, "comboBox1");
				Button apply = Ui.Get<Button>(dialog, "btnApply");
				Assert.Equal(old, policy.Text);
				// Apply stays disabled until the selection differs from the drive's current
				// policy.
				Assert.False(apply.Enabled);
				policy.SelectedItem = chosen;
				Assert.True(apply.Enabled);
				Assert.Equal(form.mpioInterface.GetPathSelectionPolicyDescription(chosen), Ui.Get<Label>(dialog, "policyDescription").Text);
				// Selecting the old policy again must disable Apply again.
				policy.SelectedItem = old;
				Assert.False(apply.Enabled);
				policy.SelectedItem = chosen;
				apply.PerformClick();
			});
			// Re-read from the form rather than through disk3, so the check sees the list after
			// apply.
			Assert.Equal(chosen, Ui.Rows(form)[2].LogicalDrive.PathSelectionPolicy);
			form.Close();
		}

		[Fact]
		public void ConfirmingAPathMakesItThePreferredPath()
		{
			SvpmMainForm form = Ui.ConnectedMainForm();
			LogicalDriveItem disk2 = Ui.Rows(form)[1];
			// Expands the row so its path table is laid out and a path's preferred cell can be
			// clicked.
			Ui.Call(disk2, "picExpandBox_MouseDown", null, null);
			// Needs a path that is not preferred yet; with none, FindIndex gives -1 and the next
			// line throws.
			int path = Array.FindIndex(disk2.LogicalDrive.paths, p => p.PreferredPath == "0");
			MpioWmiPath target = disk2.LogicalDrive.paths[path];

			Ui.Answer<ConfirmPreferredPathForm>(() => Ui.MouseDown(disk2, Ui.PathCenter(disk2, path, "rectPathPreferred")), dialog =>
			{
				Assert.Contains(target.ScsiPortNumber + ":" + target.ScsiPathId + ":" + target.ScsiTargetId + ":" + target.ScsiLun, Ui.Get<Label>(dialog, "lblMessage").Text);
				Ui.Get<Button>(dialog, "btnSetPreferred").PerformClick();
			});
			MpioWmiPath[] paths = Ui.Rows(form)[1].LogicalDrive.paths;
			// Exactly the clicked path becomes "1": with 4 paths and path 2 clicked, 0,0,1,0.
			Assert.Equal(Enumerable.Range(0, paths.Length).Select(i => i == path ? "1" : "0"), paths.Select(p => p.PreferredPath));
			form.Close();
		}

		[Fact]
		public void APreferredPathTheDriverCannotSetShowsAMessage()
		{
			SvpmMainForm form = Ui.ConnectedMainForm();
			LogicalDriveItem disk2 = Ui.Rows(form)[1];
			Ui.Call(disk2, "picExpandBox_MouseDown", null, null);
			int path = Array.FindIndex(disk2.LogicalDrive.paths, p => p.PreferredPath == "0");
			// No methods object of the host has this driver version.
			disk2.LogicalDrive.DsmVersionMinor = "7";

			string message = null;
			// The failure box comes up inside the same click, after the confirmation is answered,
			// so MessageBoxText wraps the click.
			Ui.Answer<ConfirmPreferredPathForm>(() =>
				message = Ui.MessageBoxText(() => Ui.MouseDown(disk2, Ui.PathCenter(disk2, path, "rectPathPreferred"))),
				dialog => Ui.Get<Button>(dialog, "btnSetPreferred").PerformClick());
			Assert.Equal("Unable to set preferred path.  Please try again later.", message);
			form.Close();
		}

		[Fact]
		public void AdvancedConfigurationStoresValidSettings()
		{
			SvpmMainForm form = Ui.ConnectedMainForm();
			// Always differs from the stored count, so Apply has a real change to store.
			string retryCount = form.mpioInterface.MpioTimers.retryCount == 5 ? "6" : "5";

			Ui.Answer<AdvancedConfigForm>(() => Ui.Call(form, "lnkAdvancedConfiguration_LinkClicked", null, null), dialog =>
			{
				Button apply = Ui.Get<Button>(dialog, "btnApply");
				Assert.Equal("1", Ui.Get<TextBox>(dialog, "txtRetryInterval").Text);
				Assert.Equal("20", Ui.Get<TextBox>(dialog, "txtPdoRemovePeriod").Text);
				Assert.True(Ui.Get<CheckBox>(dialog, "chkAutoBalance").Enabled);
				Assert.False(apply.Enabled);
				Ui.Get<TextBox>(dialog, "txtRetryCount").Text = retryCount;
				Ui.Get<TextBox>(dialog, "textRebalanceInterval").Text = "120";
				Assert.True(Ui.Get<Label>(dialog, "lblChangesMade").Visible);
				Assert.True(apply.Enabled);
				apply.PerformClick();
				// A successful apply disables Apply until the next edit.
				Assert.False(apply.Enabled);
				dialog.Close();
			});

			// Reopening shows the stored values, proving they outlived the first dialog.
			Ui.Answer<AdvancedConfigForm>(() => Ui.Call(form, "lnkAdvancedConfiguration_LinkClicked", null, null), dialog =>
			{
				Assert.Equal(retryCount, Ui.Get<TextBox>(dialog, "txtRetryCount").Text);
				Assert.Equal("120", Ui.Get<TextBox>(dialog, "textRebalanceInterval").Text);
				dialog.Close();
			});
			form.Close();
		}

		[Fact]
		public void AdvancedConfigurationRefusesValuesOutOfRange()
		{
			SvpmMainForm form = Ui.ConnectedMainForm();
			uint retryCount = form.mpioInterface.MpioTimers.retryCount;

			Ui.Answer<AdvancedConfigForm>(() => Ui.Call(form, "lnkAdvancedConfiguration_LinkClicked", null, null), dialog =>
			{
				// An out-of-range count and an empty one are both refused with the same message.
				Ui.Get<TextBox>(dialog, "txtRetryCount").Text = "99";
				Assert.Equal("Invalid inputs were entered.", Ui.MessageBoxText(() => Ui.Get<Button>(dialog, "btnApply").PerformClick()));
				Ui.Get<TextBox>(dialog, "txtRetryCount").Text = "";
				Assert.Equal("Invalid inputs were entered.", Ui.MessageBoxText(() => Ui.Get<Button>(dialog, "btnApply").PerformClick()));
				dialog.Close();
			});
			// Neither refused value reached the stored timers.
			Assert.Equal(retryCount, form.mpioInterface.MpioTimers.retryCount);
			form.Close();
		}
	}
}
