using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace csgui.Tests
{
	public class TracingTests
	{
		const string GlobalLogger = @"SYSTEM\CurrentControlSet\Control\WMI\GlobalLogger";

		[Fact]
		public void TechSupportShowsVersionsAndTogglesBootTimeTracing()
		{
			SvpmMainForm form = Ui.ConnectedMainForm();
			// The first key of the path that enabling tracing creates, removed again at the end.
			string created = null;
			string path = "";
			foreach (string part in GlobalLogger.Split('\\'))
			{
				path = path.Length == 0 ? part : path + "\\" + part;
				if (created == null && Registry.LocalMachine.OpenSubKey(path) == null)
				{
					created = path;
				}
			}
			try
			{
				Ui.Answer<TechSupport>(() => Ui.Call(form, "lnkTechSupport_LinkClicked", null, null), dialog =>
				{
					Assert.Equal(VersionInfo.SvpmVersionFull, Ui.Get<Label>(dialog, "lblGuiVersion").Text);
					Assert.Equal("6.1.7601.17514", Ui.Get<Label>(dialog, "lblMpioVersion").Text);
					Label state = Ui.Get<Label>(dialog, "lblTracingEnabled");
					LinkLabel toggle = Ui.Get<LinkLabel>(dialog, "lnkEnableTracing");
					Assert.Equal("Disabled", state.Text);

					Ui.MessageBoxText(() => Ui.Call(dialog, "lnkEnableTracing_LinkClicked", null, null));
					Assert.Equal("Enabled", state.Text);
					Assert.Equal("[disable]", toggle.Text);

					Ui.MessageBoxText(() => Ui.Call(dialog, "lnkEnableTracing_LinkClicked", null, null));
					Assert.Equal("Disabled", state.Text);
					Assert.Equal("[enable]", toggle.Text);
					dialog.Close();
				});
			}
			finally
			{
				if (created != null)
				{
					Registry.LocalMachine.DeleteSubKeyTree(created, false);
				}
			}
			form.Close();
		}

		[Fact]
		public void GetTraceWritesTheDiagnosticDumpAndStartsTheTraceScript()
		{
			SvpmMainForm form = Ui.ConnectedMainForm();
			string trace = Path.Combine(Ui.Folder, "tracing", "filteredout.txt");
			File.Delete(trace);
			File.Delete(Path.Combine(Ui.Folder, "svpmDiagDump.txt"));

			Ui.Answer<TechSupport>(() => Ui.Call(form, "lnkTechSupport_LinkClicked", null, null), dialog =>
			{
				Ui.MessageBoxText(() => Ui.Call(dialog, "lnkGetTrace_LinkClicked", null, null));
				dialog.Close();
			});
			Ui.WaitFor(() => File.Exists(trace) && new FileInfo(trace).Length > 0);
			Assert.Contains("Tracing was not enabled", File.ReadAllText(trace));

			string dump = File.ReadAllText(Path.Combine(Ui.Folder, "svpmDiagDump.txt"));
			Assert.Contains("Is 32 Bit...................: False", dump);
			Assert.Contains("Number of drives: 3", dump);
			Assert.Contains("Serial Number..........: 600D023100A1B2C4", dump);
			Assert.Contains("ScsiAddress.....: 3:0:1:2", dump);
			Assert.Contains("Scsi Address..: 4:0:2:3", dump);
			Assert.Contains("Index...........: 3", dump);
			Assert.Contains("Serial Number: [null]", dump);
			form.Close();
		}

		[Fact]
		public void TestingToolsButtonStartsTheTraceScript()
		{
			string trace = Path.Combine(Ui.Folder, "tracing", "filteredout.txt");
			File.Delete(trace);
			TestingTools tools = new TestingTools();
			tools.Show();
			Ui.Get<Button>(tools, "btnGetTrace").PerformClick();
			Ui.WaitFor(() => File.Exists(trace));
			tools.Close();
		}
	}
}
