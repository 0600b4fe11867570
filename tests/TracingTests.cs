/*
 * Covers the tech support dialog and the testing tools window. Each test opens the window, clicks
 * its links or buttons through their handlers, and dismisses the message boxes those handlers
 * raise with Ui.MessageBoxText. The trace tests delete filteredout.txt first, so the wait for the
 * trace script's output only passes on a newly written file. The diagnostic dump is read after the
 * dialog closes.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace csgui.Tests
{
	public class TracingTests
	{
		[Fact]
		public void TechSupportShowsVersionsAndTogglesBootTimeTracing()
		{
			SvpmMainForm form = Ui.ConnectedMainForm();
			Ui.Answer<TechSupport>(() => Ui.Call(form, "lnkTechSupport_LinkClicked", null, null), dialog =>
			{
				Assert.Equal(VersionInfo.SvpmVersionFull, Ui.Get<Label>(dialog, "lblGuiVersion").Text);
				Assert.Equal("6.1.7601.17514", Ui.Get<Label>(dialog, "lblMpioVersion").Text);
				Label state = Ui.Get<Label>(dialog, "lblTracingEnabled");
				LinkLabel toggle = Ui.Get<LinkLabel>(dialog, "lnkEnableTracing");
				// Tracing starts disabled because Ui's static constructor deletes the run's own
				// registry folder. Each toggle raises a message box that has to be dismissed.
				Assert.Equal("Disabled", state.Text);

				Ui.MessageBoxText(() => Ui.Call(dialog, "lnkEnableTracing_LinkClicked", null, null));
				Assert.Equal("Enabled", state.Text);
				Assert.Equal("[disable]", toggle.Text);

				// A second click turns tracing back off, so later tests in the run see the state
				// it started with.
				Ui.MessageBoxText(() => Ui.Call(dialog, "lnkEnableTracing_LinkClicked", null, null));
				Assert.Equal("Disabled", state.Text);
				Assert.Equal("[enable]", toggle.Text);
				dialog.Close();
			});
			form.Close();
		}

		[Fact]
		public void GetTraceWritesTheDiagnosticDumpAndStartsTheTraceScript()
		{
			SvpmMainForm form = Ui.ConnectedMainForm();
			// Both outputs are deleted so the wait and the reads below can only see files written
			// during this test.
			string trace = Path.Combine(Ui.Folder, "tracing", "filteredout.txt");
			File.Delete(trace);
			File.Delete(Path.Combine(Ui.Folder, "svpmDiagDump.txt"));

			Ui.Answer<TechSupport>(() => Ui.Call(form, "lnkTechSupport_LinkClicked", null, null), dialog =>
			{
				// MessageBoxText joins the text of every box shown, so equality on the second
				// click proves that no extra box appeared.
				string notice = Ui.MessageBoxText(() => Ui.Call(dialog, "lnkGetTrace_LinkClicked", null, null));
				Assert.Contains("Driver trace will appear in notepad.", notice);
				// The first dump is closed, so a second click rewrites it and again shows only the notice.
				File.WriteAllText(Path.Combine(Ui.Folder, "svpmDiagDump.txt"), "");
				Assert.Equal(notice, Ui.MessageBoxText(() => Ui.Call(dialog, "lnkGetTrace_LinkClicked", null, null)));
				dialog.Close();
			});
			// The file is awaited until it exists and has content, since it is written some time
			// after the click.
			Ui.WaitFor(() => File.Exists(trace) && new FileInfo(trace).Length > 0);
			Assert.Contains("Tracing was not enabled", File.ReadAllText(trace));

			string dump = File.ReadAllText(Path.Combine(Ui.Folder, "svpmDiagDump.txt"));
			Assert.Contains("Is 32 Bit...................: False", dump);
			Assert.Contains("Number of drives: 3", dump);
			Assert.Contains("Serial Number..........: 600D023100A1B2C4", dump);
			Assert.Contains("ScsiAddress.....: 3:0:1:2", dump);
			Assert.Contains("Scsi Address..: 4:0:2:3", dump);
			Assert.Contains("Index...........: 3", dump);
			// Some entry in the dump has its serial number written as [null].
			Assert.Contains("Serial Number: [null]", dump);
			form.Close();
		}

		[Fact]
		public void TestingToolsButtonStartsTheTraceScript()
		{
			string trace = Path.Combine(Ui.Folder, "tracing", "filteredout.txt");
			File.Delete(trace);
			// Here only the file's appearance is awaited, not its content.
			TestingTools tools = new TestingTools();
			tools.Show();
			Ui.Get<Button>(tools, "btnGetTrace").PerformClick();
			Ui.WaitFor(() => File.Exists(trace));
			tools.Close();
		}
	}
}
