/*
 * Dialog for choosing a new path selection policy for one logical drive. The constructor offers
 * the three policy names, preselects the drive's current policy (round robin when the policy is
 * not recognised) and shows its description. Each change of selection compares the choice with the
 * current policy, turns Apply and the "changes made" label on or off, and refreshes the
 * description. Apply turns the name into a policy number, sends it through the main form's MPIO
 * interface for this drive's serial number, then closes the dialog. Close has DialogResult Cancel
 * and sends nothing.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms; 
using System.IO;
using System.Management;
using System.Reflection;


namespace csgui
	{
	// the "popup" window for changing the path selection policy of a selected logical drive
	public class ModifyPathSelectionPolicyForm : System.Windows.Forms.Form
		{
		private System.Windows.Forms.Label lblChangesMade;
		private System.Windows.Forms.Button btnClose;
		private System.Windows.Forms.Button btnApply;
		private MpioWmiLogicalDrive ldData_;
		private System.Windows.Forms.ComboBox comboBox1;
		private System.ComponentModel.Container components = null;
		private GradientBox.Grouper grpMain;
		private SvpmMainForm mForm_;
		private GradientBox.Grouper grpBar;
		private System.Windows.Forms.Label lblPathSelectionPolicy;
		private System.Windows.Forms.Label lblInstructions;
		private System.Windows.Forms.Label policyDescription;
		
		public ModifyPathSelectionPolicyForm(SvpmMainForm pForm, MpioWmiLogicalDrive ldData)
			{
			InitializeComponent();

			Assembly myAssembly = Assembly.GetExecutingAssembly();
			// The resource name must match the embedded icon exactly; GetManifestResourceStream
			// returns null when no resource has that name, and the Icon constructor then fails.
			System.IO.Stream myStream = myAssembly.GetManifestResourceStream("csgui.App.ico");

			Icon = new Icon(myStream);
			myStream.Close();
			this.Text = VersionInfo.SvpmProductName;

			// The serial number and a colon are appended to the instruction text set by the
			// designer.
			this.lblInstructions.Text = this.lblInstructions.Text + ldData.SerialNumber + ":";

			String[] policies = {MpioWmiInterface.FailoverString,
				MpioWmiInterface.FailoverFailbackString,
				MpioWmiInterface.RoundRobinString};
			comboBox1.Items.AddRange(policies);

			// Both fields must be set before the selection below, because setting Text on the
			// drop-down list selects an item and raises SelectedIndexChanged, whose handler reads
			// ldData_ and mForm_.
			mForm_ = pForm;
			ldData_ = ldData;

			// PathSelectionPolicy must not be null; Equals is called on it directly.
			if (ldData.PathSelectionPolicy.Equals(MpioWmiInterface.FailoverString))
				{
				this.comboBox1.SelectedValue = MpioWmiInterface.FailoverString;
				this.comboBox1.Text = MpioWmiInterface.FailoverString;
				}	
			else if (ldData.PathSelectionPolicy.Equals(MpioWmiInterface.FailoverFailbackString))
				{
				this.comboBox1.SelectedValue = MpioWmiInterface.FailoverFailbackString;
				this.comboBox1.Text = MpioWmiInterface.FailoverFailbackString;
				}
			else if (ldData.PathSelectionPolicy.Equals(MpioWmiInterface.RoundRobinString))
				{
				this.comboBox1.SelectedValue = MpioWmiInterface.RoundRobinString;
				this.comboBox1.Text = MpioWmiInterface.RoundRobinString;
				}
			else
				{
				// if the current policy is not one of the above, default to round robin
				this.comboBox1.SelectedValue = MpioWmiInterface.RoundRobinString;
				this.comboBox1.Text = MpioWmiInterface.RoundRobinString;
				}

			policyDescription.Text = mForm_.mpioInterface.GetPathSelectionPolicyDescription(this.comboBox1.Text);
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
		/// Apply is enabled only when the chosen name differs from the drive's stored policy. For
		/// example, with a stored policy of Failover, choosing Failover again hides the label and
		/// disables Apply. When the stored policy matches none of the three names, the default
		/// round robin already counts as a change. The description is refreshed in every case.
		/// </summary>
		private void somethingChanged()
			{
			if (this.ldData_.PathSelectionPolicy.Equals(this.comboBox1.Text))
				{
				lblChangesMade.Visible = false;
				btnApply.Enabled = false;
				}
			else
				{
				lblChangesMade.Visible = true;
				btnApply.Enabled = true;
				}

				policyDescription.Text = mForm_.mpioInterface.GetPathSelectionPolicyDescription(this.comboBox1.Text);
			}
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
			{
			this.btnClose = new System.Windows.Forms.Button();
			this.btnApply = new System.Windows.Forms.Button();
			this.comboBox1 = new System.Windows.Forms.ComboBox();
			this.grpMain = new GradientBox.Grouper();
			this.policyDescription = new System.Windows.Forms.Label();
			this.lblInstructions = new System.Windows.Forms.Label();
			this.lblChangesMade = new System.Windows.Forms.Label();
			this.lblPathSelectionPolicy = new System.Windows.Forms.Label();
			this.grpBar = new GradientBox.Grouper();
			this.grpMain.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnClose
			// 
			this.btnClose.BackColor = System.Drawing.Color.Gray;
			this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnClose.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnClose.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnClose.ForeColor = System.Drawing.Color.White;
			this.btnClose.Location = new System.Drawing.Point(360, 224);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(64, 24);
			this.btnClose.TabIndex = 12;
			this.btnClose.Text = "Close";
			// 
			// btnApply
			// 
			this.btnApply.BackColor = System.Drawing.Color.Gray;
			this.btnApply.Enabled = false;
			this.btnApply.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnApply.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnApply.ForeColor = System.Drawing.Color.White;
			this.btnApply.Location = new System.Drawing.Point(288, 224);
			this.btnApply.Name = "btnApply";
			this.btnApply.Size = new System.Drawing.Size(64, 24);
			this.btnApply.TabIndex = 11;
			this.btnApply.Text = "Apply";
			this.btnApply.Click += new System.EventHandler(this.btnApply_Click);
			// 
			// comboBox1
			// 
			this.comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox1.ItemHeight = 13;
			this.comboBox1.Location = new System.Drawing.Point(160, 112);
			this.comboBox1.Name = "comboBox1";
			this.comboBox1.Size = new System.Drawing.Size(121, 21);
			this.comboBox1.TabIndex = 10;
			this.comboBox1.SelectedIndexChanged += new System.EventHandler(this.comboBox1_SelectedIndexChanged);
			// 
			// grpMain
			// 
			this.grpMain.BackgroundColor = System.Drawing.Color.White;
			this.grpMain.BackgroundGradientColor = System.Drawing.Color.Silver;
			this.grpMain.BackgroundGradientMode = GradientBox.Grouper.GroupBoxGradientMode.BackwardDiagonal;
			this.grpMain.BorderColor = System.Drawing.Color.Black;
			this.grpMain.BorderThickness = 1F;
			this.grpMain.Controls.Add(this.policyDescription);
			this.grpMain.Controls.Add(this.lblInstructions);
			this.grpMain.Controls.Add(this.lblChangesMade);
			this.grpMain.Controls.Add(this.lblPathSelectionPolicy);
			this.grpMain.Controls.Add(this.grpBar);
			this.grpMain.Controls.Add(this.btnClose);
			this.grpMain.Controls.Add(this.btnApply);
			this.grpMain.Controls.Add(this.comboBox1);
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
			this.grpMain.Size = new System.Drawing.Size(448, 264);
			this.grpMain.TabIndex = 13;
			// 
			// policyDescription
			// 
			this.policyDescription.Location = new System.Drawing.Point(32, 144);
			this.policyDescription.Name = "policyDescription";
			this.policyDescription.Size = new System.Drawing.Size(328, 40);
			this.policyDescription.TabIndex = 19;
			this.policyDescription.Text = "Path Selection Policy Description";
			// 
			// lblInstructions
			// 
			this.lblInstructions.Location = new System.Drawing.Point(16, 72);
			this.lblInstructions.Name = "lblInstructions";
			this.lblInstructions.Size = new System.Drawing.Size(328, 32);
			this.lblInstructions.TabIndex = 18;
			this.lblInstructions.Text = "Choose the new Path Selection Policy for Logical Drive ";
			// 
			// lblChangesMade
			// 
			this.lblChangesMade.AutoSize = true;
			this.lblChangesMade.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblChangesMade.ForeColor = System.Drawing.Color.Blue;
			this.lblChangesMade.Location = new System.Drawing.Point(80, 192);
			this.lblChangesMade.Name = "lblChangesMade";
			this.lblChangesMade.Size = new System.Drawing.Size(298, 16);
			this.lblChangesMade.TabIndex = 17;
			this.lblChangesMade.Text = "(Changes have been made - press Apply to save them)";
			this.lblChangesMade.Visible = false;
			// 
			// lblPathSelectionPolicy
			// 
			this.lblPathSelectionPolicy.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblPathSelectionPolicy.Location = new System.Drawing.Point(16, 24);
			this.lblPathSelectionPolicy.Name = "lblPathSelectionPolicy";
			this.lblPathSelectionPolicy.Size = new System.Drawing.Size(200, 24);
			this.lblPathSelectionPolicy.TabIndex = 0;
			this.lblPathSelectionPolicy.Text = "Path Selection Policy";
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
			this.grpBar.Size = new System.Drawing.Size(408, 14);
			this.grpBar.TabIndex = 4;
			// 
			// ModifyPathSelectionPolicyForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.White;
			this.ClientSize = new System.Drawing.Size(464, 270);
			this.Controls.Add(this.grpMain);
			this.Name = "ModifyPathSelectionPolicyForm";
			this.Text = "TODO: product name";
			this.grpMain.ResumeLayout(false);
			this.ResumeLayout(false);

			}
		#endregion

		/// <summary>
		/// The stored ldData_ is not updated here, so the new policy appears in the drive data only
		/// after it is read again elsewhere.
		/// </summary>
		private void btnApply_Click(object sender, System.EventArgs e)
			{
			Console.WriteLine("apply clicked");
			// send changes to the driver:
			uint PsPolicy = mForm_.mpioInterface.GetPathSelectionPolicyValue(this.comboBox1.Text);

			mForm_.mpioInterface.SetPathSelectionPolicyForSingleLd(ldData_.SerialNumber, PsPolicy, ldData_.DsmVersionMinor); 

			this.Close();
			}

		/// <summary>
		/// Runs on both user and code changes of selection, including the selection made in the
		/// constructor.
		/// </summary>
		private void comboBox1_SelectedIndexChanged(object sender, System.EventArgs e)
			{
			somethingChanged();
			}
		}

	}
