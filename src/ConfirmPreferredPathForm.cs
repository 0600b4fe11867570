/*
 * Shows a modal confirmation dialog before the preferred path of a logical drive is changed. The
 * Set Preferred Path button, which Enter also triggers, closes it with DialogResult.Yes. The
 * Cancel button, which Escape also triggers, closes it with DialogResult.Cancel.
 */
using System;
using System.Drawing;
using System.IO;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;

namespace csgui 
{
	/// <summary>
	/// ConfirmPreferredPathForm allows the user to confirm a preferred path change.
	/// </summary>
	public class ConfirmPreferredPathForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button btnSetPreferred;
		private System.Windows.Forms.Button btnCancel;
		private GradientBox.Grouper grpMain;
		private System.Windows.Forms.Label lblConfirm;
		private System.Windows.Forms.Label lblMessage;
		private GradientBox.Grouper grpBar;
		private System.Windows.Forms.Label lblWarning;
		private System.Windows.Forms.Label lblAreYouSure;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Class constructor.
		/// </summary>
		/// <param name="ld">MpioWmiLogicalDrive object</param>
		/// <param name="pathIndex">The index of this path</param>
		public ConfirmPreferredPathForm(MpioWmiLogicalDrive ld, int pathIndex)
		{
			// This must run first because it creates lblMessage, and the placeholder title and
			// message it sets are replaced below.
			InitializeComponent();

			// set the message for this logical drive
			this.Text = VersionInfo.SvpmProductName;
			Assembly assm = Assembly.GetExecutingAssembly();
			// Returns null when no resource of this name is embedded.
			Stream s = assm.GetManifestResourceStream("csgui.App.ico");
			this.Icon = new Icon(s);
			s.Close();

			string message = "", path = "";
			// pathIndex must be a valid index into ld.paths. For example, port 1, path 3, target
			// 3, LUN 3 with an upper controller and left port gives "1:3:3:3 [upper Controller,
			// left Port]".
			path = ld.paths[pathIndex].ScsiPortNumber + ":" +
				ld.paths[pathIndex].ScsiPathId + ":" +
				ld.paths[pathIndex].ScsiTargetId + ":" +
				ld.paths[pathIndex].ScsiLun;
			path += " [" + ld.paths[pathIndex].ControllerLocation +
				" Controller, ";
			path += ld.paths[pathIndex].PortLocation +
				" Port]";

			message += "You are about to change the preferred path for logical drive '" +
				"Disk" + ld.diskIndex + "'  to: " +
				path;
			lblMessage.Text = message;

		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Managed components are released only on an explicit Dispose, not from the finalizer.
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
			this.grpMain = new GradientBox.Grouper();
			this.lblAreYouSure = new System.Windows.Forms.Label();
			this.lblWarning = new System.Windows.Forms.Label();
			this.lblMessage = new System.Windows.Forms.Label();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnSetPreferred = new System.Windows.Forms.Button();
			this.lblConfirm = new System.Windows.Forms.Label();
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
			this.grpMain.Controls.Add(this.lblAreYouSure);
			this.grpMain.Controls.Add(this.lblWarning);
			this.grpMain.Controls.Add(this.lblMessage);
			this.grpMain.Controls.Add(this.btnCancel);
			this.grpMain.Controls.Add(this.btnSetPreferred);
			this.grpMain.Controls.Add(this.lblConfirm);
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
			this.grpMain.Size = new System.Drawing.Size(440, 240);
			this.grpMain.TabIndex = 3;
			// 
			// lblAreYouSure
			// 
			this.lblAreYouSure.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblAreYouSure.Location = new System.Drawing.Point(16, 168);
			this.lblAreYouSure.Name = "lblAreYouSure";
			this.lblAreYouSure.Size = new System.Drawing.Size(408, 16);
			this.lblAreYouSure.TabIndex = 5;
			this.lblAreYouSure.Text = "Are you sure you want to set the preferred path?";
			// 
			// lblWarning
			// 
			this.lblWarning.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblWarning.Location = new System.Drawing.Point(16, 120);
			this.lblWarning.Name = "lblWarning";
			this.lblWarning.Size = new System.Drawing.Size(408, 40);
			this.lblWarning.TabIndex = 4;
			this.lblWarning.Text = "Warning: Changing the preferred path may result in increased latency while I/O is" +
				" re-routed.";
			// 
			// lblMessage
			// 
			this.lblMessage.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblMessage.Location = new System.Drawing.Point(16, 72);
			this.lblMessage.Name = "lblMessage";
			this.lblMessage.Size = new System.Drawing.Size(408, 40);
			this.lblMessage.TabIndex = 2;
			this.lblMessage.Text = "You are about to change the preferred path for logical drive \'Disk 1\'  to: 1:3:3:" +
				"3 (upper controller, left port).";
			// 
			// btnCancel
			// 
			this.btnCancel.BackColor = System.Drawing.Color.Gray;
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnCancel.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnCancel.ForeColor = System.Drawing.Color.White;
			this.btnCancel.Location = new System.Drawing.Point(352, 200);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(72, 24);
			this.btnCancel.TabIndex = 1;
			this.btnCancel.Text = "Cancel";
			// 
			// btnSetPreferred
			// 
			this.btnSetPreferred.BackColor = System.Drawing.Color.Gray;
			this.btnSetPreferred.DialogResult = System.Windows.Forms.DialogResult.Yes;
			this.btnSetPreferred.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnSetPreferred.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnSetPreferred.ForeColor = System.Drawing.Color.White;
			this.btnSetPreferred.Location = new System.Drawing.Point(232, 200);
			this.btnSetPreferred.Name = "btnSetPreferred";
			this.btnSetPreferred.Size = new System.Drawing.Size(112, 24);
			this.btnSetPreferred.TabIndex = 0;
			this.btnSetPreferred.Text = "Set Preferred Path";
			// 
			// lblConfirm
			// 
			this.lblConfirm.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblConfirm.Location = new System.Drawing.Point(16, 24);
			this.lblConfirm.Name = "lblConfirm";
			this.lblConfirm.Size = new System.Drawing.Size(256, 24);
			this.lblConfirm.TabIndex = 0;
			this.lblConfirm.Text = "Confirm Preferred Path Change";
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
			this.grpBar.Location = new System.Drawing.Point(16, 38);
			this.grpBar.Name = "grpBar";
			this.grpBar.PaintGroupBox = false;
			this.grpBar.RoundCorners = 2;
			this.grpBar.ShadowColor = System.Drawing.Color.DarkGray;
			this.grpBar.ShadowControl = false;
			this.grpBar.ShadowThickness = 3;
			this.grpBar.Size = new System.Drawing.Size(408, 14);
			this.grpBar.TabIndex = 3;
			// 
			// ConfirmPreferredPathForm
			// 
			this.AcceptButton = this.btnSetPreferred;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.White;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(456, 253);
			this.Controls.Add(this.grpMain);
			this.Name = "ConfirmPreferredPathForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "TODO: product name";
			this.grpMain.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

	} // end ConfirmPreferredPathForm class
} // end csgui namespace
