/*
 * Shows a help dialog that explains how to capture a DSM trace, with one button that launches the
 * trace batch file and a Close button. Unlike the tech-support dialog, it writes no diagnostic
 * dump and does not touch the registry. Its icon is loaded from the same embedded resource.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using System.IO;
using System.Reflection;

namespace csgui
{
    /// <summary>
    /// Summary description for TestingTools.
    /// </summary>
    public class TestingTools : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button btnGetTrace;
        private System.Windows.Forms.Button btnClose;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public TestingTools()
        {
            InitializeComponent();

            //StorView is always installed in Program Files\StorView, so read the icon from the stream instead
            Assembly assy = Assembly.GetExecutingAssembly();
            Stream iconStream = assy.GetManifestResourceStream("csgui.App.ico");
            this.Icon = new Icon(iconStream);
            iconStream.Close();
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
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.btnGetTrace = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label1.Location = new System.Drawing.Point(8, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(88, 16);
            this.label1.TabIndex = 0;
            this.label1.Text = "DSM Traces";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(8, 40);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(488, 120);
            this.label2.TabIndex = 1;
            this.label2.Text = "When you install the MPIO software, GlobalLogging will be enabled on your compute" +
                "r automatically.  However, you must restart your computer for the GlobalLogger s" +
                "ettings to take affect.  Once you restart your computer, Windows will store the " +
                "DSM/MPIO trace buffer in memory.  This buffer will be cleared and lost if you re" +
                "start your computer.  To get this trace, click the button below.  It will grab t" +
                "he DSM trace and put it in a file, filteredout.txt, located in Program Files, in" +
                "stall dir, tracing.  When you encounter a bug, and are creating a CR, please com" +
                "e here and get the DSM trace and attach it to the CR.  That would be very helpfu" +
                "l.  Note: The SVPM GUI (this program) must be running on the computer you want t" +
                "o get the trace for.  You can use VNC or Remote Desktop, but not remote WMI acce" +
                "ss.";
            // 
            // btnGetTrace
            // 
            this.btnGetTrace.Location = new System.Drawing.Point(16, 168);
            this.btnGetTrace.Name = "btnGetTrace";
            this.btnGetTrace.Size = new System.Drawing.Size(112, 24);
            this.btnGetTrace.TabIndex = 2;
            this.btnGetTrace.Text = "Get SVPM Trace";
            this.btnGetTrace.Click += new System.EventHandler(this.btnGetTrace_Click);
            // 
            // btnClose
            // 
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnClose.Location = new System.Drawing.Point(248, 328);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(88, 32);
            this.btnClose.TabIndex = 3;
            this.btnClose.Text = "Close";
            // 
            // TestingTools
            // 
            this.AcceptButton = this.btnClose;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.btnClose;
            this.ClientSize = new System.Drawing.Size(504, 365);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.btnGetTrace);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Name = "TestingTools";
            this.Text = "TestingTools";
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Starts tl.bat with a relative tracing working directory and returns without waiting for
        /// the batch to finish.
        /// </summary>
        private void btnGetTrace_Click(object sender, System.EventArgs e)
        {
            Process p = new Process();
            // No Exited event is needed, since the handler never tracks the process after starting
            // it.
            p.EnableRaisingEvents = false;
            p.StartInfo.WorkingDirectory = @"tracing";
            p.StartInfo.FileName = "tl.bat";
            p.Start();
            // Releases only this Process object's resources; the batch file keeps running.
            p.Close();
        }
    }
}
