/*
 * A Windows Forms dialog that reads MPIO timer settings and auto-balance parameters from the owner
 * form's mpioInterface, lets the user edit them, and writes them back when Apply is clicked.
 * loadValues fills the controls from mpioInterface. It runs once from the constructor and again
 * after each successful apply. While it runs, iAmLoading is set so the control change events it
 * triggers do not mark the form as edited. Every edit handler calls somethingChanged, which shows
 * the pending-changes label and enables Apply. btnApply_Click parses and range-checks every field,
 * then writes the timers back through the MpioTimers property. It sets the auto-balance values
 * with separate calls, and only when those controls are enabled.
 */
using System;
using System.Reflection;
using System.IO;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace csgui
{
    public class AdvancedConfigForm : System.Windows.Forms.Form
    {

        /// <summary>
        /// The owner form. Its mpioInterface is both the source and the destination of every value
        /// shown here, so it must be set before loadValues runs.
        /// </summary>
        SvpmMainForm mform;
        /// <summary>
        /// The timers object from the last loadValues. It is null when the read failed, and then
        /// Apply refuses to continue. Apply edits this object in place and assigns it back to the
        /// interface.
        /// </summary>
        MpioWmiTimers mpioTimers;

        /// <summary>
        /// True only while loadValues is writing into the controls; somethingChanged ignores events
        /// while it is set.
        /// </summary>
        bool iAmLoading;

        private GradientBox.Grouper grpBar;
        private System.Windows.Forms.Button btnApply;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.Label lblPdoRemovePeriod;
        private System.Windows.Forms.Label lblPathVerify;
        private System.Windows.Forms.Label lblPathVerificationPeriod;
        private System.Windows.Forms.Label lblRetryInterval;
        private System.Windows.Forms.Label lblRetryCount;
        private System.Windows.Forms.TextBox txtRetryCount;
        private System.Windows.Forms.TextBox txtRetryInterval;
        private System.Windows.Forms.TextBox txtPdoRemovePeriod;
        private System.Windows.Forms.CheckBox chkPathVerify;
        private System.Windows.Forms.TextBox txtPathVerifyPeriod;
        private System.Windows.Forms.Label lblChangesMade;
        private System.Windows.Forms.Label lblRetryIntervalRange;
        private System.Windows.Forms.Label lblRetryCountRange;
        private System.Windows.Forms.Label lblPdoRemovePeriodRange;
        private System.Windows.Forms.Label lblPathVerificationPeriodRange;
        private GradientBox.Grouper grpMain;
        private System.Windows.Forms.Label lblAdvancedConfiguration;
        private System.Windows.Forms.CheckBox chkAutoBalance;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox textInitialRebalanceInterval;
        private System.Windows.Forms.TextBox textRebalanceInterval;
        /// <summary>
        /// Created in the constructor with the components container. It is active only while the
        /// auto-balance controls are disabled.
        /// </summary>
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.Label labelInitialRebalanceInterval;
        private System.Windows.Forms.Label labelRebalanceInterval;
        private System.Windows.Forms.Label labelAutoBalance;

        private System.ComponentModel.IContainer components;

		public AdvancedConfigForm(SvpmMainForm pform)
        {
            // The container must exist before the ToolTip is built with it; Dispose releases it
            // along with the ToolTip.
            this.components = new System.ComponentModel.Container();

            this.InitializeComponent();
            toolTip = new System.Windows.Forms.ToolTip(this.components);

            toolTip.SetToolTip(this.labelAutoBalance, "Auto Balance parameters can only be changed if a Logical Drive is present.");
            toolTip.SetToolTip(this.labelInitialRebalanceInterval, "Auto Balance parameters can only be changed if a Logical Drive is present.");
            toolTip.SetToolTip(this.labelRebalanceInterval, "Auto Balance parameters can only be changed if a Logical Drive is present.");
            // Tooltips start inactive; loadValues turns them on when no valid auto-balance
            // configuration is reported.
            toolTip.Active = false;


            Text = VersionInfo.SvpmProductName;
            Assembly self = Assembly.GetExecutingAssembly();
            // Loads the window icon from an embedded resource; the stream is closed once the Icon
            // has been constructed from it.
            Stream stream = self.GetManifestResourceStream("csgui.App.ico");
            this.Icon = new Icon(stream);
            stream.Close();
            // Must be assigned before loadValues, which dereferences mform.mpioInterface.
            this.mform = pform;
            loadValues();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
			this.grpMain = new GradientBox.Grouper();
			this.label4 = new System.Windows.Forms.Label();
			this.textRebalanceInterval = new System.Windows.Forms.TextBox();
			this.labelRebalanceInterval = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.textInitialRebalanceInterval = new System.Windows.Forms.TextBox();
			this.labelInitialRebalanceInterval = new System.Windows.Forms.Label();
			this.chkAutoBalance = new System.Windows.Forms.CheckBox();
			this.labelAutoBalance = new System.Windows.Forms.Label();
			this.lblPathVerificationPeriodRange = new System.Windows.Forms.Label();
			this.lblPdoRemovePeriodRange = new System.Windows.Forms.Label();
			this.lblRetryCountRange = new System.Windows.Forms.Label();
			this.lblRetryIntervalRange = new System.Windows.Forms.Label();
			this.lblChangesMade = new System.Windows.Forms.Label();
			this.txtPathVerifyPeriod = new System.Windows.Forms.TextBox();
			this.chkPathVerify = new System.Windows.Forms.CheckBox();
			this.txtPdoRemovePeriod = new System.Windows.Forms.TextBox();
			this.txtRetryInterval = new System.Windows.Forms.TextBox();
			this.txtRetryCount = new System.Windows.Forms.TextBox();
			this.lblPdoRemovePeriod = new System.Windows.Forms.Label();
			this.lblPathVerify = new System.Windows.Forms.Label();
			this.lblPathVerificationPeriod = new System.Windows.Forms.Label();
			this.lblRetryInterval = new System.Windows.Forms.Label();
			this.lblRetryCount = new System.Windows.Forms.Label();
			this.btnClose = new System.Windows.Forms.Button();
			this.btnApply = new System.Windows.Forms.Button();
			this.lblAdvancedConfiguration = new System.Windows.Forms.Label();
			this.grpBar = new GradientBox.Grouper();
			this.grpMain.SuspendLayout();
			this.SuspendLayout();
			// 
			// grpMain
			// 
			this.grpMain.BackgroundColor = System.Drawing.Color.White;
			this.grpMain.BackgroundGradientColor = System.Drawing.Color.Silver;
			this.grpMain.BackgroundGradientMode = GradientBox.Grouper.GroupBoxGradientMode.BackwardDiagonal;
			this.grpMain.BorderColor = System.Drawing.Color.Black;
			this.grpMain.BorderThickness = 1F;
			this.grpMain.Controls.Add(this.label4);
			this.grpMain.Controls.Add(this.textRebalanceInterval);
			this.grpMain.Controls.Add(this.labelRebalanceInterval);
			this.grpMain.Controls.Add(this.label2);
			this.grpMain.Controls.Add(this.textInitialRebalanceInterval);
			this.grpMain.Controls.Add(this.labelInitialRebalanceInterval);
			this.grpMain.Controls.Add(this.chkAutoBalance);
			this.grpMain.Controls.Add(this.labelAutoBalance);
			this.grpMain.Controls.Add(this.lblPathVerificationPeriodRange);
			this.grpMain.Controls.Add(this.lblPdoRemovePeriodRange);
			this.grpMain.Controls.Add(this.lblRetryCountRange);
			this.grpMain.Controls.Add(this.lblRetryIntervalRange);
			this.grpMain.Controls.Add(this.lblChangesMade);
			this.grpMain.Controls.Add(this.txtPathVerifyPeriod);
			this.grpMain.Controls.Add(this.chkPathVerify);
			this.grpMain.Controls.Add(this.txtPdoRemovePeriod);
			this.grpMain.Controls.Add(this.txtRetryInterval);
			this.grpMain.Controls.Add(this.txtRetryCount);
			this.grpMain.Controls.Add(this.lblPdoRemovePeriod);
			this.grpMain.Controls.Add(this.lblPathVerify);
			this.grpMain.Controls.Add(this.lblPathVerificationPeriod);
			this.grpMain.Controls.Add(this.lblRetryInterval);
			this.grpMain.Controls.Add(this.lblRetryCount);
			this.grpMain.Controls.Add(this.btnClose);
			this.grpMain.Controls.Add(this.btnApply);
			this.grpMain.Controls.Add(this.lblAdvancedConfiguration);
			this.grpMain.Controls.Add(this.grpBar);
			this.grpMain.CustomGroupBoxColor = System.Drawing.Color.White;
			this.grpMain.DockPadding.All = 20;
			this.grpMain.GroupImage = null;
			this.grpMain.GroupTitle = "";
			this.grpMain.Location = new System.Drawing.Point(8, 0);
			this.grpMain.Name = "grpMain";
			this.grpMain.PaintGroupBox = false;
			this.grpMain.RoundCorners = 10;
			this.grpMain.ShadowColor = System.Drawing.Color.DarkGray;
			this.grpMain.ShadowControl = true;
			this.grpMain.ShadowThickness = 3;
			this.grpMain.Size = new System.Drawing.Size(440, 432);
			this.grpMain.TabIndex = 0;
			// 
			// label4
			// 
			this.label4.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label4.Location = new System.Drawing.Point(272, 304);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(88, 16);
			this.label4.TabIndex = 29;
			this.label4.Text = "(5 - 600 secs)";
			// 
			// textRebalanceInterval
			// 
			this.textRebalanceInterval.Location = new System.Drawing.Point(208, 304);
			this.textRebalanceInterval.MaxLength = 3;
			this.textRebalanceInterval.Name = "textRebalanceInterval";
			this.textRebalanceInterval.Size = new System.Drawing.Size(56, 20);
			this.textRebalanceInterval.TabIndex = 27;
			this.textRebalanceInterval.Text = "";
			this.textRebalanceInterval.TextChanged += new System.EventHandler(this.textRebalanceInterval_TextChanged);
			// 
			// labelRebalanceInterval
			// 
			this.labelRebalanceInterval.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.labelRebalanceInterval.Location = new System.Drawing.Point(40, 304);
			this.labelRebalanceInterval.Name = "labelRebalanceInterval";
			this.labelRebalanceInterval.Size = new System.Drawing.Size(160, 16);
			this.labelRebalanceInterval.TabIndex = 28;
			this.labelRebalanceInterval.Text = "Rebalance Interval";
			this.labelRebalanceInterval.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// label2
			// 
			this.label2.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label2.Location = new System.Drawing.Point(272, 272);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(88, 16);
			this.label2.TabIndex = 26;
			this.label2.Text = "(5 - 600 secs)";
			// 
			// textInitialRebalanceInterval
			// 
			this.textInitialRebalanceInterval.Location = new System.Drawing.Point(208, 272);
			this.textInitialRebalanceInterval.MaxLength = 3;
			this.textInitialRebalanceInterval.Name = "textInitialRebalanceInterval";
			this.textInitialRebalanceInterval.Size = new System.Drawing.Size(56, 20);
			this.textInitialRebalanceInterval.TabIndex = 24;
			this.textInitialRebalanceInterval.Text = "";
			this.textInitialRebalanceInterval.TextChanged += new System.EventHandler(this.textInitialRebalanceInterval_TextChanged);
			// 
			// labelInitialRebalanceInterval
			// 
			this.labelInitialRebalanceInterval.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.labelInitialRebalanceInterval.Location = new System.Drawing.Point(40, 272);
			this.labelInitialRebalanceInterval.Name = "labelInitialRebalanceInterval";
			this.labelInitialRebalanceInterval.Size = new System.Drawing.Size(160, 16);
			this.labelInitialRebalanceInterval.TabIndex = 25;
			this.labelInitialRebalanceInterval.Text = "Initial Rebalance Interval";
			this.labelInitialRebalanceInterval.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// chkAutoBalance
			// 
			this.chkAutoBalance.BackColor = System.Drawing.Color.Transparent;
			this.chkAutoBalance.Location = new System.Drawing.Point(208, 240);
			this.chkAutoBalance.Name = "chkAutoBalance";
			this.chkAutoBalance.Size = new System.Drawing.Size(16, 16);
			this.chkAutoBalance.TabIndex = 22;
			this.chkAutoBalance.CheckedChanged += new System.EventHandler(this.chkAutoBalance_CheckedChanged);
			// 
			// labelAutoBalance
			// 
			this.labelAutoBalance.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.labelAutoBalance.Location = new System.Drawing.Point(40, 240);
			this.labelAutoBalance.Name = "labelAutoBalance";
			this.labelAutoBalance.Size = new System.Drawing.Size(160, 16);
			this.labelAutoBalance.TabIndex = 23;
			this.labelAutoBalance.Text = "Auto Balance";
			this.labelAutoBalance.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// lblPathVerificationPeriodRange
			// 
			this.lblPathVerificationPeriodRange.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblPathVerificationPeriodRange.Location = new System.Drawing.Point(272, 208);
			this.lblPathVerificationPeriodRange.Name = "lblPathVerificationPeriodRange";
			this.lblPathVerificationPeriodRange.Size = new System.Drawing.Size(88, 16);
			this.lblPathVerificationPeriodRange.TabIndex = 21;
			this.lblPathVerificationPeriodRange.Text = "(5 - 60 secs)";
			// 
			// lblPdoRemovePeriodRange
			// 
			this.lblPdoRemovePeriodRange.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblPdoRemovePeriodRange.Location = new System.Drawing.Point(272, 144);
			this.lblPdoRemovePeriodRange.Name = "lblPdoRemovePeriodRange";
			this.lblPdoRemovePeriodRange.Size = new System.Drawing.Size(88, 16);
			this.lblPdoRemovePeriodRange.TabIndex = 20;
			this.lblPdoRemovePeriodRange.Text = "(5 - 60 secs)";
			// 
			// lblRetryCountRange
			// 
			this.lblRetryCountRange.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblRetryCountRange.Location = new System.Drawing.Point(272, 80);
			this.lblRetryCountRange.Name = "lblRetryCountRange";
			this.lblRetryCountRange.Size = new System.Drawing.Size(88, 16);
			this.lblRetryCountRange.TabIndex = 19;
			this.lblRetryCountRange.Text = "(0 - 20 times)";
			// 
			// lblRetryIntervalRange
			// 
			this.lblRetryIntervalRange.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblRetryIntervalRange.Location = new System.Drawing.Point(272, 112);
			this.lblRetryIntervalRange.Name = "lblRetryIntervalRange";
			this.lblRetryIntervalRange.Size = new System.Drawing.Size(88, 16);
			this.lblRetryIntervalRange.TabIndex = 18;
			this.lblRetryIntervalRange.Text = "(0 - 10 secs)";
			// 
			// lblChangesMade
			// 
			this.lblChangesMade.AutoSize = true;
			this.lblChangesMade.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblChangesMade.Location = new System.Drawing.Point(72, 368);
			this.lblChangesMade.Name = "lblChangesMade";
			this.lblChangesMade.Size = new System.Drawing.Size(282, 16);
			this.lblChangesMade.TabIndex = 17;
			this.lblChangesMade.Text = "(Changes have been made - press Apply to save them)";
			this.lblChangesMade.Visible = false;
			// 
			// txtPathVerifyPeriod
			// 
			this.txtPathVerifyPeriod.Location = new System.Drawing.Point(208, 208);
			this.txtPathVerifyPeriod.MaxLength = 2;
			this.txtPathVerifyPeriod.Name = "txtPathVerifyPeriod";
			this.txtPathVerifyPeriod.Size = new System.Drawing.Size(56, 20);
			this.txtPathVerifyPeriod.TabIndex = 4;
			this.txtPathVerifyPeriod.Text = "";
			this.txtPathVerifyPeriod.TextChanged += new System.EventHandler(this.txtPathVerifyPeriod_TextChanged);
			// 
			// chkPathVerify
			// 
			this.chkPathVerify.Location = new System.Drawing.Point(208, 176);
			this.chkPathVerify.Name = "chkPathVerify";
			this.chkPathVerify.Size = new System.Drawing.Size(16, 16);
			this.chkPathVerify.TabIndex = 3;
			this.chkPathVerify.CheckedChanged += new System.EventHandler(this.chkPathVerify_CheckedChanged);
			// 
			// txtPdoRemovePeriod
			// 
			this.txtPdoRemovePeriod.Location = new System.Drawing.Point(208, 144);
			this.txtPdoRemovePeriod.MaxLength = 2;
			this.txtPdoRemovePeriod.Name = "txtPdoRemovePeriod";
			this.txtPdoRemovePeriod.Size = new System.Drawing.Size(56, 20);
			this.txtPdoRemovePeriod.TabIndex = 2;
			this.txtPdoRemovePeriod.Text = "";
			this.txtPdoRemovePeriod.TextChanged += new System.EventHandler(this.txtPdoRemovePeriod_TextChanged);
			// 
			// txtRetryInterval
			// 
			this.txtRetryInterval.Location = new System.Drawing.Point(208, 112);
			this.txtRetryInterval.MaxLength = 2;
			this.txtRetryInterval.Name = "txtRetryInterval";
			this.txtRetryInterval.Size = new System.Drawing.Size(56, 20);
			this.txtRetryInterval.TabIndex = 1;
			this.txtRetryInterval.Text = "";
			this.txtRetryInterval.TextChanged += new System.EventHandler(this.txtRetryInterval_TextChanged);
			// 
			// txtRetryCount
			// 
			this.txtRetryCount.Location = new System.Drawing.Point(208, 80);
			this.txtRetryCount.MaxLength = 2;
			this.txtRetryCount.Name = "txtRetryCount";
			this.txtRetryCount.Size = new System.Drawing.Size(56, 20);
			this.txtRetryCount.TabIndex = 0;
			this.txtRetryCount.Text = "";
			this.txtRetryCount.TextChanged += new System.EventHandler(this.txtRetryCount_TextChanged);
			// 
			// lblPdoRemovePeriod
			// 
			this.lblPdoRemovePeriod.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblPdoRemovePeriod.Location = new System.Drawing.Point(40, 144);
			this.lblPdoRemovePeriod.Name = "lblPdoRemovePeriod";
			this.lblPdoRemovePeriod.Size = new System.Drawing.Size(160, 16);
			this.lblPdoRemovePeriod.TabIndex = 11;
			this.lblPdoRemovePeriod.Text = "PDO Remove Period";
			this.lblPdoRemovePeriod.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// lblPathVerify
			// 
			this.lblPathVerify.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblPathVerify.Location = new System.Drawing.Point(40, 176);
			this.lblPathVerify.Name = "lblPathVerify";
			this.lblPathVerify.Size = new System.Drawing.Size(160, 16);
			this.lblPathVerify.TabIndex = 10;
			this.lblPathVerify.Text = "Path Verify";
			this.lblPathVerify.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// lblPathVerificationPeriod
			// 
			this.lblPathVerificationPeriod.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblPathVerificationPeriod.Location = new System.Drawing.Point(40, 208);
			this.lblPathVerificationPeriod.Name = "lblPathVerificationPeriod";
			this.lblPathVerificationPeriod.Size = new System.Drawing.Size(160, 16);
			this.lblPathVerificationPeriod.TabIndex = 9;
			this.lblPathVerificationPeriod.Text = "Path Verification Period";
			this.lblPathVerificationPeriod.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// lblRetryInterval
			// 
			this.lblRetryInterval.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblRetryInterval.Location = new System.Drawing.Point(40, 112);
			this.lblRetryInterval.Name = "lblRetryInterval";
			this.lblRetryInterval.Size = new System.Drawing.Size(160, 16);
			this.lblRetryInterval.TabIndex = 8;
			this.lblRetryInterval.Text = "Retry Interval";
			this.lblRetryInterval.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// lblRetryCount
			// 
			this.lblRetryCount.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblRetryCount.Location = new System.Drawing.Point(40, 80);
			this.lblRetryCount.Name = "lblRetryCount";
			this.lblRetryCount.Size = new System.Drawing.Size(160, 16);
			this.lblRetryCount.TabIndex = 7;
			this.lblRetryCount.Text = "Retry Count";
			this.lblRetryCount.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// btnClose
			// 
			this.btnClose.BackColor = System.Drawing.Color.Gray;
			this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnClose.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnClose.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.btnClose.ForeColor = System.Drawing.Color.White;
			this.btnClose.Location = new System.Drawing.Point(360, 392);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(64, 24);
			this.btnClose.TabIndex = 6;
			this.btnClose.Text = "Close";
			// 
			// btnApply
			// 
			this.btnApply.BackColor = System.Drawing.Color.Gray;
			this.btnApply.Enabled = false;
			this.btnApply.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnApply.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.btnApply.ForeColor = System.Drawing.Color.White;
			this.btnApply.Location = new System.Drawing.Point(288, 392);
			this.btnApply.Name = "btnApply";
			this.btnApply.Size = new System.Drawing.Size(64, 24);
			this.btnApply.TabIndex = 5;
			this.btnApply.Text = "Apply";
			this.btnApply.Click += new System.EventHandler(this.btnApply_Click);
			// 
			// lblAdvancedConfiguration
			// 
			this.lblAdvancedConfiguration.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblAdvancedConfiguration.Location = new System.Drawing.Point(16, 24);
			this.lblAdvancedConfiguration.Name = "lblAdvancedConfiguration";
			this.lblAdvancedConfiguration.Size = new System.Drawing.Size(200, 24);
			this.lblAdvancedConfiguration.TabIndex = 0;
			this.lblAdvancedConfiguration.Text = "Advanced Configuration";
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
			this.grpBar.TabIndex = 4;
			// 
			// AdvancedConfigForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.White;
			this.ClientSize = new System.Drawing.Size(456, 438);
			this.Controls.Add(this.grpMain);
			this.Name = "AdvancedConfigForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "TODO: product name";
			this.grpMain.ResumeLayout(false);
			this.ResumeLayout(false);

        }


        /// <summary>
        /// Starts from the current timer values, parses every text box, checks each value against
        /// its range, and only then commits. Any parse or range failure shows a message and returns
        /// without changing anything.
        /// </summary>
        private void btnApply_Click(object sender, System.EventArgs e)
        {
            UInt32 retryCount;
            UInt32 retryInterval;
            UInt32 pathVerifyPeriod;
            UInt32 pdoRemovePeriod;
            bool pathVerifyOn;

            bool autoBalanceEnabled = false;
            UInt32 initialRebalanceInterval = 0;
            UInt32 rebalanceInterval = 0;

            Console.WriteLine("apply clicked");
            if (mpioTimers == null)
            {
                MessageBox.Show("Could not get MPIO advanced settings.");
                return;
            }
            retryCount = mpioTimers.retryCount;
            retryInterval = mpioTimers.retryInterval;
            pathVerifyPeriod = mpioTimers.pathVerifyPeriod;
            pdoRemovePeriod = mpioTimers.pdoRemovePeriod;
            pathVerifyOn = mpioTimers.pathVerifyEnabled;

            try
            {
                // UInt32.Parse throws on empty, non-numeric, negative or out-of-range text, so
                // input like "" or "-1" ends up in the catch below.
                retryCount = UInt32.Parse(this.txtRetryCount.Text);
                retryInterval = UInt32.Parse(this.txtRetryInterval.Text);
                pathVerifyPeriod = UInt32.Parse(this.txtPathVerifyPeriod.Text);
                pdoRemovePeriod = UInt32.Parse(this.txtPdoRemovePeriod.Text);
                pathVerifyOn = chkPathVerify.Checked;

                // The auto-balance fields are read only when enabled; when disabled they hold
                // "n/a", which Parse would reject.
                if (this.chkAutoBalance.Enabled == true)
                {
                    autoBalanceEnabled = chkAutoBalance.Checked;
                    initialRebalanceInterval = UInt32.Parse(this.textInitialRebalanceInterval.Text);
                    rebalanceInterval = UInt32.Parse(this.textRebalanceInterval.Text);
                }
            }
            catch (Exception)
            {
                System.Windows.Forms.MessageBox.Show("Invalid inputs were entered.");
                return;
            }

            bool inputOk = true;

            // The accepted ranges match the range labels: retry count 0–20, retry interval 0–10,
            // PDO remove and path verify periods 5–60, and both rebalance intervals 5–600. The
            // unsigned type enforces the zero lower bounds. For example, a retry count of 20
            // passes and 21 fails.
            if (retryCount >= 21)
            {
                inputOk = false;
            }
            if (retryInterval >= 11)
            {
                inputOk = false;
            }
            if (pdoRemovePeriod < 5 || pdoRemovePeriod >= 61)
            {
                inputOk = false;
            }
            if (pathVerifyPeriod < 5 || pathVerifyPeriod >= 61)
            {
                inputOk = false;
            }
            if (this.chkAutoBalance.Enabled == true)
            {
                if (initialRebalanceInterval < 5 || initialRebalanceInterval >= 601)
                {
                    inputOk = false;
                }
                if (rebalanceInterval < 5 || rebalanceInterval >= 601)
                {
                    inputOk = false;
                }
            }

            if (inputOk == false)
            {
                System.Windows.Forms.MessageBox.Show("Invalid inputs were entered.");
                return;
            }

            // Reached only when every check passed, so a rejected entry never alters mpioTimers.
            mpioTimers.retryCount = retryCount;
            mpioTimers.retryInterval = retryInterval;
            mpioTimers.pathVerifyPeriod = pathVerifyPeriod;
            mpioTimers.pdoRemovePeriod = pdoRemovePeriod;
            mpioTimers.pathVerifyEnabled = pathVerifyOn;

            // Writing the property sends the edited timers to the interface; the auto-balance
            // settings go through their own setters below.
            mform.mpioInterface.MpioTimers = mpioTimers;

            if (this.chkAutoBalance.Enabled == true)
            {
                // if this fails just leave them as is
                try
                {
                    // If one of these calls throws, the setters before it have already been
                    // applied and the ones after it are skipped.
                    mform.mpioInterface.SetAutoBalanceEnabled(autoBalanceEnabled);
                    mform.mpioInterface.SetInitialRebalanceInterval(initialRebalanceInterval);
                    mform.mpioInterface.SetRebalanceInterval(rebalanceInterval);
                }
                catch (Exception)
                {
                    System.Windows.Forms.MessageBox.Show("Unable to set Auto Balance Parameters.");
                }
            }

            // Reloading shows what the interface now reports. Because iAmLoading suppresses the
            // edit flag during the reload, the two lines after it leave the form in a clean state.
            loadValues();

            this.lblChangesMade.Visible = false;
            this.btnApply.Enabled = false;
        }

        /// <summary>
        /// Copies the interface's current values into the controls and decides from the config info
        /// whether the auto-balance controls can be edited.
        /// </summary>
        void loadValues()
        {
            mpioTimers = mform.mpioInterface.MpioTimers;

            // Returns before iAmLoading is set, so on failure the controls keep their previous
            // contents.
            if (mpioTimers == null)
            {
                MessageBox.Show("Could not get MPIO advanced settings.");
                return;
            }

            // Must be set before any assignment below, because each one raises a TextChanged or
            // CheckedChanged event.
            iAmLoading = true;
            this.txtRetryInterval.Text = mpioTimers.retryInterval.ToString();
            this.txtRetryCount.Text = mpioTimers.retryCount.ToString();
            this.txtPdoRemovePeriod.Text = mpioTimers.pdoRemovePeriod.ToString();
            this.txtPathVerifyPeriod.Text = mpioTimers.pathVerifyPeriod.ToString();

            this.chkPathVerify.Checked = mpioTimers.pathVerifyEnabled;

            // UpdateConfigInfo fills the object passed in. mIsValid chooses between editable
            // auto-balance fields and disabled "n/a" fields with the explanatory tooltip.
            MpioWmiConfigInfo configInfo = new MpioWmiConfigInfo();
            mform.mpioInterface.UpdateConfigInfo(configInfo);

            if (configInfo.mIsValid)
            {
                chkAutoBalance.Checked = configInfo.mAutoBalanceEnabled;
                chkAutoBalance.Enabled = true;
                textInitialRebalanceInterval.Text = configInfo.mInitialRebalanceInterval.ToString();
                textInitialRebalanceInterval.Enabled = true;
                textRebalanceInterval.Text = configInfo.mRebalanceInterval.ToString();
                textRebalanceInterval.Enabled = true;
                toolTip.Active = false;
            }
            else
            {
                chkAutoBalance.Checked = false;
                chkAutoBalance.Enabled = false;
                textInitialRebalanceInterval.Text = "n/a";
                textInitialRebalanceInterval.Enabled = false;
                textRebalanceInterval.Text = "n/a";
                textRebalanceInterval.Enabled = false;
                toolTip.Active = true;
            }

            iAmLoading = false;
        }

        /// <summary>
        /// Marks the form as edited unless loadValues is running; Apply clears the flag again after
        /// a successful save.
        /// </summary>
        void somethingChanged()
        {
            if (iAmLoading == false)
            {
                this.lblChangesMade.Visible = true;
                this.btnApply.Enabled = true;
            }
        }

        /// <summary>
        /// This handler and each one below forward to somethingChanged, so every editable control
        /// marks the form as edited in the same way.
        /// </summary>
        private void txtRetryCount_TextChanged(object sender, System.EventArgs e)
        {
            somethingChanged();
        }

        private void txtRetryInterval_TextChanged(object sender, System.EventArgs e)
        {
            somethingChanged();
        }

        private void txtPdoRemovePeriod_TextChanged(object sender, System.EventArgs e)
        {
            somethingChanged();
        }

        private void chkPathVerify_CheckedChanged(object sender, System.EventArgs e)
        {
            somethingChanged();
        }

        private void txtPathVerifyPeriod_TextChanged(object sender, System.EventArgs e)
        {
            somethingChanged();
        }

        private void chkAutoBalance_CheckedChanged(object sender, System.EventArgs e)
        {
            somethingChanged();
        }

        private void textInitialRebalanceInterval_TextChanged(object sender, System.EventArgs e)
        {
            somethingChanged();
        }

        private void textRebalanceInterval_TextChanged(object sender, System.EventArgs e)
        {
            somethingChanged();
        }
    }

}
