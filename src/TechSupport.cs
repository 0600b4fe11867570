/*
 * Shows a tech-support dialog with the GUI and MPIO driver versions, reports whether boot-time
 * global event tracing is set up for the DSM, and lets the user switch that tracing or collect a
 * trace. Tracing state lives in two registry keys under HKLM: the GlobalLogger key and a subkey
 * named by VersionInfo.DsmTraceGuid. loadTracingInfo runs at construction and again after every
 * toggle. The toggle handler picks enable or disable only from the link text that loadTracingInfo
 * last set, so the two must stay in step.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using Microsoft.Win32;

namespace csgui
{
    /// <summary>
    /// Summary description for TechSupport.
    /// </summary>
    public class TechSupport : System.Windows.Forms.Form
    {
        /// <summary>
        /// Kept from the constructor so the Get Trace handler can reach the main form's MPIO
        /// interface for the diagnostic dump.
        /// </summary>
        private SvpmMainForm mform;

        private GradientBox.Grouper grouper1;
        private System.Windows.Forms.Button btnClose;
        private GradientBox.Grouper grpBar;
        private System.Windows.Forms.Label lblTechSupport;
        private System.Windows.Forms.Label lblMpioVersion;
        private System.Windows.Forms.Label lblGuiVersion;
        private System.Windows.Forms.Label lblMpioVersionLabel;
        private System.Windows.Forms.Label lblGuiVersionLabel;
        private System.Windows.Forms.Label lblGetTraceLabel;
        private System.Windows.Forms.Label lblTracingLabel;
        private System.Windows.Forms.Label lblTracingEnabled;
        private System.Windows.Forms.LinkLabel lnkEnableTracing;
        private System.Windows.Forms.LinkLabel lnkGetTrace;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public TechSupport(SvpmMainForm pform)
        {
            InitializeComponent();

            this.Text = VersionInfo.SvpmProductName;
            // Replaces the designer placeholder, so the label reads the product name followed by "
            // Version:".
            lblGuiVersionLabel.Text = VersionInfo.SvpmProductName + " Version:";

            Assembly assy = Assembly.GetExecutingAssembly();
            //StorView is always installed in Program Files\StorView, so read the icon from the stream instead
            Stream iconStream = assy.GetManifestResourceStream("csgui.App.ico");
            this.Icon = new Icon(iconStream);
            iconStream.Close();

            mform = pform;

            // pform and its mpioInterface must be non-null here, because both are dereferenced
            // immediately.
            lblMpioVersion.Text = pform.mpioInterface.mpioVersion;
            lblGuiVersion.Text = VersionInfo.SvpmVersionFull;

            // Must run after InitializeComponent, since it writes the status label and the toggle
            // link text.
            loadTracingInfo();
        }

        /// <summary>
        /// Reports Enabled only if both keys exist and every value exactly matches what
        /// lnkEnableTracing_LinkClicked writes. Any missing key, missing value or differing value
        /// yields Disabled. The result is shown in the labels, not returned.
        /// </summary>
        private void loadTracingInfo()
        {
            UInt32 tracelog_srv_status          = 0;
            String tracelog_srv_filename        = "";
            UInt32 tracelog_srv_start           = 0;
            UInt32 tracelog_srv_bufsize_kb      = 0;
            UInt32 tracelog_srv_min_buffers     = 0;
            UInt32 tracelog_srv_max_buffers     = 0;
            UInt32 tracelog_srv_flush_timer_sec = 0;
            UInt32 tracelog_srv_clock_type      = 0; /* 0-TSC, 1-Systime(default), 2-Perf counter */
            UInt32 dsmtrace_component_flag      = 0;
            UInt32 dsmtrace_component_level     = 0;
            Object keyVal;

            // Starts true and can only be cleared. Each later step runs only while it is still
            // true, so the first failure skips the remaining reads and checks.
            bool tracingEnabled = true;

            RegistryKey globalLog = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\WMI\GlobalLogger");
            RegistryKey dsmTrace = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\WMI\GlobalLogger\" + VersionInfo.DsmTraceGuid);

            // Both keys are opened read-only. If either is absent, tracing counts as disabled,
            // which is how the disable handler's removal of the trace subkey shows up here.
            if (globalLog == null || dsmTrace == null)
            {
                //if the keys don't exist, tracing is not enabled
                tracingEnabled = false;
            }

            if (tracingEnabled)
            {
                // Each value is turned into text and parsed, so a number stored by the enable
                // handler comes back as itself: 512 becomes "512" and parses to 512.
                keyVal = globalLog.GetValue("Status");
                if (keyVal == null)        { tracingEnabled = false; }
                else                { tracelog_srv_status = UInt32.Parse(keyVal.ToString()); }
            }

            if (tracingEnabled)
            {
                keyVal = globalLog.GetValue("FileName");
                if (keyVal == null)        { tracingEnabled = false; }
                else                { tracelog_srv_filename = keyVal.ToString(); }
            }

            if (tracingEnabled)
            {
                keyVal = globalLog.GetValue("Start");
                if (keyVal == null)        { tracingEnabled = false; }
                else                { tracelog_srv_start = UInt32.Parse(keyVal.ToString()); }
            }

            if (tracingEnabled)
            {
                keyVal = globalLog.GetValue("BufferSize");
                if (keyVal == null)        { tracingEnabled = false; }
                else                { tracelog_srv_bufsize_kb = UInt32.Parse(keyVal.ToString()); }
            }

            if (tracingEnabled)
            {
                keyVal = globalLog.GetValue("MinimumBuffers");
                if (keyVal == null)        { tracingEnabled = false; }
                else                { tracelog_srv_min_buffers = UInt32.Parse(keyVal.ToString()); }
            }

            if (tracingEnabled)
            {
                keyVal = globalLog.GetValue("MaximumBuffers");
                if (keyVal == null)        { tracingEnabled = false; }
                else                { tracelog_srv_max_buffers = UInt32.Parse(keyVal.ToString()); }
            }

            if (tracingEnabled)
            {
                keyVal = globalLog.GetValue("FlushTimer");
                if (keyVal == null)        { tracingEnabled = false; }
                else                { tracelog_srv_flush_timer_sec = UInt32.Parse(keyVal.ToString()); }
            }

            if (tracingEnabled)
            {
                keyVal = globalLog.GetValue("ClockType");
                if (keyVal == null)        { tracingEnabled = false; }
                else                { tracelog_srv_clock_type = UInt32.Parse(keyVal.ToString()); }
            }

            if (tracingEnabled)
            {
                keyVal = dsmTrace.GetValue("Flags");
                if (keyVal == null)        { tracingEnabled = false; }
                else                { dsmtrace_component_flag = UInt32.Parse(keyVal.ToString()); }
            }

            if (tracingEnabled)
            {
                keyVal = dsmTrace.GetValue("Level");
                if (keyVal == null)        { tracingEnabled = false; }
                else                { dsmtrace_component_level = UInt32.Parse(keyVal.ToString()); }
            }

            // From here, each value is compared with the exact constant the enable handler writes:
            // Status 0, Start 1, BufferSize 512, MinimumBuffers 16, MaximumBuffers 32, FlushTimer
            // 0, ClockType 1, and 0xFFFF for both trace values.
            if (tracingEnabled && tracelog_srv_status != 0)
            {
                tracingEnabled = false;
            }

            // The file name must equal the SystemDrive environment variable plus \globallog.log,
            // compared case-sensitively. For example, it must be C:\globallog.log when SystemDrive
            // is C:.
            if (tracingEnabled && !tracelog_srv_filename.Equals(System.Environment.GetEnvironmentVariable("SystemDrive") + @"\globallog.log"))
            {
                tracingEnabled = false;
            }

            if (tracingEnabled && tracelog_srv_start != 1)
            {
                tracingEnabled = false;
            }

            if (tracingEnabled && tracelog_srv_bufsize_kb != 512)
            {
                tracingEnabled = false;
            }

            if (tracingEnabled && tracelog_srv_min_buffers != 16)
            {
                tracingEnabled = false;
            }

            if (tracingEnabled && tracelog_srv_max_buffers != 32)
            {
                tracingEnabled = false;
            }

            if (tracingEnabled && tracelog_srv_flush_timer_sec != 0)
            {
                tracingEnabled = false;
            }

            if (tracingEnabled && tracelog_srv_clock_type != 1)
            {
                tracingEnabled = false;
            }

            if (tracingEnabled && dsmtrace_component_flag != 0xFFFF)
            {
                tracingEnabled = false;
            }

            if (tracingEnabled && dsmtrace_component_level != 0xFFFF)
            {
                tracingEnabled = false;
            }

            // Either key may be null when it is absent, hence the checks before closing.
            if (globalLog != null)  { globalLog.Close(); }
            if (dsmTrace != null)   { dsmTrace.Close(); }

            // The link text doubles as state: the toggle handler reads it back to choose between
            // enable and disable.
            if (tracingEnabled)
            {
                lblTracingEnabled.Text = "Enabled";
                lnkEnableTracing.Text = "[disable]";
            }
            else
            {
                lblTracingEnabled.Text = "Disabled";
                lnkEnableTracing.Text = "[enable]";
            }

        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.grouper1 = new GradientBox.Grouper();
            this.lnkGetTrace = new System.Windows.Forms.LinkLabel();
            this.lnkEnableTracing = new System.Windows.Forms.LinkLabel();
            this.lblTracingEnabled = new System.Windows.Forms.Label();
            this.lblTracingLabel = new System.Windows.Forms.Label();
            this.lblGetTraceLabel = new System.Windows.Forms.Label();
            this.lblGuiVersionLabel = new System.Windows.Forms.Label();
            this.lblMpioVersionLabel = new System.Windows.Forms.Label();
            this.lblGuiVersion = new System.Windows.Forms.Label();
            this.lblMpioVersion = new System.Windows.Forms.Label();
            this.lblTechSupport = new System.Windows.Forms.Label();
            this.grpBar = new GradientBox.Grouper();
            this.btnClose = new System.Windows.Forms.Button();
            this.grouper1.SuspendLayout();
            this.SuspendLayout();
            // 
            // grouper1
            // 
            this.grouper1.BackgroundColor = System.Drawing.Color.White;
            this.grouper1.BackgroundGradientColor = System.Drawing.Color.Silver;
            this.grouper1.BackgroundGradientMode = GradientBox.Grouper.GroupBoxGradientMode.BackwardDiagonal;
            this.grouper1.BorderColor = System.Drawing.Color.Black;
            this.grouper1.BorderThickness = 1F;
            this.grouper1.Controls.Add(this.lnkGetTrace);
            this.grouper1.Controls.Add(this.lnkEnableTracing);
            this.grouper1.Controls.Add(this.lblTracingEnabled);
            this.grouper1.Controls.Add(this.lblTracingLabel);
            this.grouper1.Controls.Add(this.lblGetTraceLabel);
            this.grouper1.Controls.Add(this.lblGuiVersionLabel);
            this.grouper1.Controls.Add(this.lblMpioVersionLabel);
            this.grouper1.Controls.Add(this.lblGuiVersion);
            this.grouper1.Controls.Add(this.lblMpioVersion);
            this.grouper1.Controls.Add(this.lblTechSupport);
            this.grouper1.Controls.Add(this.grpBar);
            this.grouper1.Controls.Add(this.btnClose);
            this.grouper1.CustomGroupBoxColor = System.Drawing.Color.White;
            this.grouper1.DockPadding.All = 20;
            this.grouper1.GroupImage = null;
            this.grouper1.GroupTitle = "";
            this.grouper1.Location = new System.Drawing.Point(8, 0);
            this.grouper1.Name = "grouper1";
            this.grouper1.PaintGroupBox = false;
            this.grouper1.RoundCorners = 10;
            this.grouper1.ShadowColor = System.Drawing.Color.DarkGray;
            this.grouper1.ShadowControl = true;
            this.grouper1.ShadowThickness = 3;
            this.grouper1.Size = new System.Drawing.Size(432, 328);
            this.grouper1.TabIndex = 0;
            // 
            // lnkGetTrace
            // 
            this.lnkGetTrace.AutoSize = true;
            this.lnkGetTrace.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lnkGetTrace.Location = new System.Drawing.Point(296, 224);
            this.lnkGetTrace.Name = "lnkGetTrace";
            this.lnkGetTrace.Size = new System.Drawing.Size(59, 17);
            this.lnkGetTrace.TabIndex = 21;
            this.lnkGetTrace.TabStop = true;
            this.lnkGetTrace.Text = "Get Trace";
            this.lnkGetTrace.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkGetTrace_LinkClicked);
            // 
            // lnkEnableTracing
            // 
            this.lnkEnableTracing.AutoSize = true;
            this.lnkEnableTracing.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lnkEnableTracing.Location = new System.Drawing.Point(368, 192);
            this.lnkEnableTracing.Name = "lnkEnableTracing";
            this.lnkEnableTracing.Size = new System.Drawing.Size(51, 17);
            this.lnkEnableTracing.TabIndex = 20;
            this.lnkEnableTracing.TabStop = true;
            this.lnkEnableTracing.Text = "[disable]";
            this.lnkEnableTracing.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkEnableTracing_LinkClicked);
            // 
            // lblTracingEnabled
            // 
            this.lblTracingEnabled.AutoSize = true;
            this.lblTracingEnabled.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lblTracingEnabled.Location = new System.Drawing.Point(296, 192);
            this.lblTracingEnabled.Name = "lblTracingEnabled";
            this.lblTracingEnabled.Size = new System.Drawing.Size(54, 18);
            this.lblTracingEnabled.TabIndex = 19;
            this.lblTracingEnabled.Text = "Enabled";
            // 
            // lblTracingLabel
            // 
            this.lblTracingLabel.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lblTracingLabel.Location = new System.Drawing.Point(24, 192);
            this.lblTracingLabel.Name = "lblTracingLabel";
            this.lblTracingLabel.Size = new System.Drawing.Size(264, 16);
            this.lblTracingLabel.TabIndex = 18;
            this.lblTracingLabel.Text = "Tracing is currently:";
            this.lblTracingLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblGetTraceLabel
            // 
            this.lblGetTraceLabel.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lblGetTraceLabel.Location = new System.Drawing.Point(24, 224);
            this.lblGetTraceLabel.Name = "lblGetTraceLabel";
            this.lblGetTraceLabel.Size = new System.Drawing.Size(264, 16);
            this.lblGetTraceLabel.TabIndex = 17;
            this.lblGetTraceLabel.Text = "Click here to get a DSM trace:";
            this.lblGetTraceLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblGuiVersionLabel
            // 
            this.lblGuiVersionLabel.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lblGuiVersionLabel.Location = new System.Drawing.Point(24, 72);
            this.lblGuiVersionLabel.Name = "lblGuiVersionLabel";
            this.lblGuiVersionLabel.Size = new System.Drawing.Size(264, 18);
            this.lblGuiVersionLabel.TabIndex = 15;
            this.lblGuiVersionLabel.Text = "TODO: product version Version:";
            this.lblGuiVersionLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblMpioVersionLabel
            // 
            this.lblMpioVersionLabel.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lblMpioVersionLabel.Location = new System.Drawing.Point(24, 104);
            this.lblMpioVersionLabel.Name = "lblMpioVersionLabel";
            this.lblMpioVersionLabel.Size = new System.Drawing.Size(264, 18);
            this.lblMpioVersionLabel.TabIndex = 13;
            this.lblMpioVersionLabel.Text = "Microsoft MPIO Driver Version:";
            this.lblMpioVersionLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblGuiVersion
            // 
            this.lblGuiVersion.AutoSize = true;
            this.lblGuiVersion.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lblGuiVersion.Location = new System.Drawing.Point(296, 72);
            this.lblGuiVersion.Name = "lblGuiVersion";
            this.lblGuiVersion.Size = new System.Drawing.Size(45, 18);
            this.lblGuiVersion.TabIndex = 12;
            this.lblGuiVersion.Text = "gui ver";
            // 
            // lblMpioVersion
            // 
            this.lblMpioVersion.AutoSize = true;
            this.lblMpioVersion.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lblMpioVersion.Location = new System.Drawing.Point(296, 104);
            this.lblMpioVersion.Name = "lblMpioVersion";
            this.lblMpioVersion.Size = new System.Drawing.Size(56, 18);
            this.lblMpioVersion.TabIndex = 10;
            this.lblMpioVersion.Text = "mpio ver";
            // 
            // lblTechSupport
            // 
            this.lblTechSupport.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lblTechSupport.Location = new System.Drawing.Point(16, 24);
            this.lblTechSupport.Name = "lblTechSupport";
            this.lblTechSupport.Size = new System.Drawing.Size(200, 24);
            this.lblTechSupport.TabIndex = 8;
            this.lblTechSupport.Text = "Tech Support";
            // 
            // grpBar
            // 
            this.grpBar.BackgroundColor = System.Drawing.Color.White;
            this.grpBar.BackgroundGradientColor = System.Drawing.Color.Gray;
            this.grpBar.BackgroundGradientMode = GradientBox.Grouper.GroupBoxGradientMode.Horizontal;
            this.grpBar.BorderColor = System.Drawing.Color.Transparent;
            this.grpBar.BorderThickness = 1F;
            this.grpBar.CustomGroupBoxColor = System.Drawing.Color.White;
            this.grpBar.DockPadding.All = 20;
            this.grpBar.GroupImage = null;
            this.grpBar.GroupTitle = "";
            this.grpBar.Location = new System.Drawing.Point(16, 40);
            this.grpBar.Name = "grpBar";
            this.grpBar.PaintGroupBox = false;
            this.grpBar.RoundCorners = 2;
            this.grpBar.ShadowColor = System.Drawing.Color.DarkGray;
            this.grpBar.ShadowControl = false;
            this.grpBar.ShadowThickness = 3;
            this.grpBar.Size = new System.Drawing.Size(400, 14);
            this.grpBar.TabIndex = 9;
            // 
            // btnClose
            // 
            this.btnClose.BackColor = System.Drawing.Color.Gray;
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnClose.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnClose.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.btnClose.ForeColor = System.Drawing.Color.White;
            this.btnClose.Location = new System.Drawing.Point(352, 288);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(64, 24);
            this.btnClose.TabIndex = 7;
            this.btnClose.Text = "Close";
            // 
            // TechSupport
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(456, 341);
            this.Controls.Add(this.grouper1);
            this.Name = "TechSupport";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "TODO: product name";
            this.grouper1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Writes the diagnostic dump first, then starts the trace batch file. A dump failure is
        /// reported, but the trace is still launched.
        /// </summary>
        private void lnkGetTrace_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            MessageBox.Show("The " + VersionInfo.SvpmProductName + " Driver trace will appear in notepad.  If there is very little output, tracing wasn't enabled when this computer booted.", "Get Trace");

            try
            {
                // The relative name resolves against the process's current directory, and false
                // overwrites any earlier dump instead of appending to it.
                StreamWriter file = new StreamWriter("svpmDiagDump.txt", false);
                mform.mpioInterface.DiagnosticDump(file);
                file.Close();
            }
            catch (Exception ex)
            {
                Console.WriteLine(@"Caught exception trying to write diag dump: " + ex.Message);
                Console.WriteLine(ex.StackTrace);
                MessageBox.Show(@"Caught exception trying to write diag dump: " + ex.Message);
                MessageBox.Show(ex.StackTrace);
            }

            // The batch file runs with a relative tracing working directory. Close releases this
            // Process object's resources without waiting for or stopping the batch, so the handler
            // returns at once.
            Process p = new Process();
            p.EnableRaisingEvents = false;
            p.StartInfo.WorkingDirectory = @"tracing";
            p.StartInfo.FileName = "tl.bat";
            p.Start();
            p.Close();
        }

        /// <summary>
        /// Chooses the action from the link text that loadTracingInfo set: a click on [enable]
        /// writes the settings, and a click on [disable] removes the trace subkey. Either change
        /// takes effect only after a restart.
        /// </summary>
        private void lnkEnableTracing_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            bool enable = false;
            enable = lnkEnableTracing.Text.Equals("[enable]");

            // Opened writable, and any missing key is created, so the writes below always have a
            // target.
            RegistryKey globalLog = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\WMI\GlobalLogger", true);
            RegistryKey dsmTrace = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\WMI\GlobalLogger\" + VersionInfo.DsmTraceGuid, true);

            if (globalLog == null)
            {
                globalLog = Registry.LocalMachine.CreateSubKey(@"SYSTEM\CurrentControlSet\Control\WMI\GlobalLogger");
            }
            if (dsmTrace == null)
            {
                dsmTrace = Registry.LocalMachine.CreateSubKey(@"SYSTEM\CurrentControlSet\Control\WMI\GlobalLogger\" + VersionInfo.DsmTraceGuid);
            }

            if (enable)
            {
                // These exact values are what loadTracingInfo requires before it reports Enabled.
                // Changing one here without its matching check there would make the dialog show
                // Disabled right after enabling.
                globalLog.SetValue("Status", 0);
                globalLog.SetValue("FileName", System.Environment.GetEnvironmentVariable("SystemDrive") + @"\globallog.log");
                globalLog.SetValue("Start", 1);
                globalLog.SetValue("BufferSize", 512);
                globalLog.SetValue("MinimumBuffers", 16);
                globalLog.SetValue("MaximumBuffers", 32);
                globalLog.SetValue("FlushTimer", 0);
                globalLog.SetValue("ClockType", 1);

                dsmTrace.SetValue("Flags", 0xFFFF);
                dsmTrace.SetValue("Level", 0xFFFF);

                MessageBox.Show("Logging has successfully been enabled.  You must restart your computer for these settings to take effect.");
            }

            // Disabling deletes only the trace subkey and leaves the GlobalLogger values in place.
            // loadTracingInfo then finds the subkey missing and reports Disabled.
            if (!enable)
            {
                globalLog.DeleteSubKey(VersionInfo.DsmTraceGuid);
                MessageBox.Show("Logging has successfully been disabled.  You must restart your computer for these settings to take effect.");
            }

            globalLog.Close();
            dsmTrace.Close();
            // Rereads the registry so the status label and link text reflect the change, and the
            // next click toggles the other way.
            loadTracingInfo();


        }
    }
}
