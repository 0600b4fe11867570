using System;
using System.Drawing;
using System.IO;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;

namespace csgui 
{
	/// <summary>
	/// SelectHostForm asks for the name of the host to manage.
	/// </summary>
	public class SelectHostForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// The name entered, set when OK closes the dialog; an empty name means the local machine.
		/// </summary>
		public string newHost;

		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Button btnCancel;
		private GradientBox.Grouper grpMain;
		private System.Windows.Forms.Label lblChangeHost;
		private System.Windows.Forms.Label lblHostName;
		private System.Windows.Forms.TextBox txtHostName;
		private GradientBox.Grouper grpBar;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Class constructor.
		/// </summary>
		/// <param name="hostName">The host being managed, shown in the text box</param>
		public SelectHostForm(string hostName)
		{
			InitializeComponent();

			// Set after InitializeComponent, which would otherwise leave the designer's
			// "SelectHostForm" as the title.
			this.Text = VersionInfo.SvpmProductName;
			Assembly assm = Assembly.GetExecutingAssembly();
			// The name must match the embedded resource exactly; a missing resource returns null
			// and the Icon constructor then throws.
			Stream s = assm.GetManifestResourceStream("csgui.App.ico");
			this.Icon = new Icon(s);
			s.Close();

			// Pre-fills the current host, so OK without edits keeps the same host.
			txtHostName.Text = hostName;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// components is never assigned by InitializeComponent, so the null check is what
			// normally runs.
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
			this.txtHostName = new System.Windows.Forms.TextBox();
			this.lblHostName = new System.Windows.Forms.Label();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnOk = new System.Windows.Forms.Button();
			this.lblChangeHost = new System.Windows.Forms.Label();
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
			this.grpMain.Controls.Add(this.txtHostName);
			this.grpMain.Controls.Add(this.lblHostName);
			this.grpMain.Controls.Add(this.btnCancel);
			this.grpMain.Controls.Add(this.btnOk);
			this.grpMain.Controls.Add(this.lblChangeHost);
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
			this.grpMain.Size = new System.Drawing.Size(440, 176);
			this.grpMain.TabIndex = 0;
			// 
			// txtHostName
			// 
			this.txtHostName.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.txtHostName.Location = new System.Drawing.Point(16, 96);
			this.txtHostName.Name = "txtHostName";
			this.txtHostName.Size = new System.Drawing.Size(408, 22);
			this.txtHostName.TabIndex = 0;
			this.txtHostName.Text = "";
			// 
			// lblHostName
			// 
			this.lblHostName.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblHostName.Location = new System.Drawing.Point(16, 64);
			this.lblHostName.Name = "lblHostName";
			this.lblHostName.Size = new System.Drawing.Size(408, 24);
			this.lblHostName.TabIndex = 4;
			this.lblHostName.Text = "Enter the name of the host to manage (leave empty for this computer):";
			// 
			// btnCancel
			// 
			this.btnCancel.BackColor = System.Drawing.Color.Gray;
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnCancel.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnCancel.ForeColor = System.Drawing.Color.White;
			this.btnCancel.Location = new System.Drawing.Point(352, 136);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(72, 24);
			this.btnCancel.TabIndex = 2;
			this.btnCancel.Text = "Cancel";
			// 
			// btnOk
			// 
			this.btnOk.BackColor = System.Drawing.Color.Gray;
			this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOk.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnOk.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnOk.ForeColor = System.Drawing.Color.White;
			this.btnOk.Location = new System.Drawing.Point(272, 136);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(72, 24);
			this.btnOk.TabIndex = 1;
			this.btnOk.Text = "OK";
			this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
			// 
			// lblChangeHost
			// 
			this.lblChangeHost.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblChangeHost.Location = new System.Drawing.Point(16, 24);
			this.lblChangeHost.Name = "lblChangeHost";
			this.lblChangeHost.Size = new System.Drawing.Size(256, 24);
			this.lblChangeHost.TabIndex = 3;
			this.lblChangeHost.Text = "Change Host";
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
			this.grpBar.TabIndex = 5;
			// 
			// SelectHostForm
			// 
			this.AcceptButton = this.btnOk;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.White;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(456, 189);
			this.Controls.Add(this.grpMain);
			this.Name = "SelectHostForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "SelectHostForm";
			this.grpMain.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void btnOk_Click(object sender, System.EventArgs e)
		{
			// Enter reaches this through AcceptButton too; Cancel and Escape leave newHost null.
			newHost = txtHostName.Text;
		}

	} // end SelectHostForm class
} // end csgui namespace
