/*
 * Shows the logical drives that an MpioWmiInterface reports for one host, with a message panel in
 * front while connecting or after a failure. startNewSession creates and starts that interface and
 * subscribes this form's handlers: connection events go through changeState, and drive list events
 * refill a fixed pool of MAX_LDS LogicalDriveItem rows built once in the constructor. A list
 * change only assigns drives to rows and raises layoutRequired; a later tmrLayout tick positions,
 * colours and counts the rows. The refill and layoutList both hold ldLock while they walk the
 * pool, and htLogicalDrives maps serial numbers to rows for single drive updates.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace csgui
{
	/// <summary>
	/// Main window showing the logical drives of the managed host.
	/// </summary>
	public class SvpmMainForm : System.Windows.Forms.Form
	{
		/////////////////////
		// CONSTANTS
		/////////////////////
		private const int MAX_LDS = 256;
	
		/////////////////////
		// ENUMERATIONS
		/////////////////////
		protected enum SvpmConnectionState
		{
			CON_STATE_CONNECTING,
			CON_STATE_CONNECTED,
			CON_STATE_MPIO_NOT_FOUND,
			CON_STATE_ERROR
		}		

		/////////////////////
		// DATA MEMBERS
		/////////////////////
		private SvpmMainForm.SvpmConnectionState connState;	
	
		/// <summary>
		/// Lower-cased host name as passed to the interface, also shown in lblHostName and offered
		/// as the default in the Change Host dialog.
		/// </summary>
		private string hostName;
		public MpioWmiInterface mpioInterface;
	
		// Logical Drives List
		private object ldLock;
		/// <summary>
		/// The pool of MAX_LDS rows, created once and never resized; rows with no drive are hidden
		/// by layoutList rather than removed.
		/// </summary>
		private ArrayList alLogicalDrives;
		/// <summary>
		/// Serial number to row, rebuilt on every list change so logicalDriveChanged can find the
		/// row for one drive.
		/// </summary>
		private Hashtable htLogicalDrives;
		/// <summary>
		/// Set by each list change and cleared by the timer after a layout, so several list changes
		/// between ticks cost one layout.
		/// </summary>
		public bool layoutRequired;

		// Images
		public Image clusterImage;
		public Image radioOffImage;
		public Image radioOnImage;

		/////////////////////
		// CONTROLS
		/////////////////////

		private System.Windows.Forms.Label lblLogicalDrives;
		private System.Windows.Forms.Button btnClose;
		private GradientBox.Grouper grpManagingHost;
		private GradientBox.Grouper grpMain;
		private GradientBox.Grouper grpLogicalDrives;
		private GradientBox.Grouper grpSettings;
		private System.Windows.Forms.LinkLabel lnkChangeHost;
		private System.Windows.Forms.Label lblHostName;
		private System.Windows.Forms.Label lblManagingHost;
		private System.Windows.Forms.Label lblNumTotalLogicalDrives;
		private GradientBox.Grouper grpLogicalDrivesLine;
		private System.Windows.Forms.LinkLabel lnkAdvancedConfiguration;
		private System.Windows.Forms.Panel panLogicalDrives;
		private GradientBox.Grouper grpMessages;
		private System.Windows.Forms.Label lblMessageDetails;
		private System.Windows.Forms.Label lblMessageTitle;
		private System.Timers.Timer tmrLayout;
		public System.Windows.Forms.ImageList ilstPlusMinus;
		private System.Windows.Forms.LinkLabel lnkTechSupport;
		private System.Windows.Forms.PictureBox picSvpm;

		private System.ComponentModel.IContainer components;

		////////////////////////////
		// EVENT HANDLERS
		////////////////////////////
		private void btnClose_Click(object sender, System.EventArgs e)
		{
			Application.Exit();
		}

		private void btnApply_Click(object sender, System.EventArgs e)
		{
			Console.WriteLine("apply!");
		}
				
		private void connectionEstablished( MpioWmiInterface mpioInterface )
		{
			Console.WriteLine("Got a connection established event!");
			changeState(SvpmConnectionState.CON_STATE_CONNECTED);
		}
		
		private void connectionNoMpio( MpioWmiInterface mpioInterface )
		{
			Console.WriteLine("Got a connection nompio event!");
			changeState(SvpmConnectionState.CON_STATE_MPIO_NOT_FOUND);
		}
		
		private void connectionError( MpioWmiInterface mpioInterface )
		{
			Console.WriteLine("Got a connection error event!");
			changeState(SvpmConnectionState.CON_STATE_ERROR);
		}
		
		/// <summary>
		/// Any previous interface is stopped before the new one is created, so events for the old
		/// host stop driving the display.
		/// </summary>
		private void startNewSession(string theHostName)
		{			
			hostName = theHostName.ToLower();
			lblHostName.Text = hostName;
			changeState(SvpmConnectionState.CON_STATE_CONNECTING);

			
			if( mpioInterface != null )
			{
				mpioInterface.Stop();
			}
			
			mpioInterface = new MpioWmiInterface(hostName);
			// Handlers are attached before Start so no early event is missed.
			mpioInterface.ConnectionEstablishedEvent += new ConnectionEstablished(this.connectionEstablished);
			mpioInterface.ConnectionErrorEvent += new ConnectionError(this.connectionError);
			mpioInterface.NoMpioEvent += new ConnectionNoMpio(this.connectionNoMpio);		
			mpioInterface.LogicalDriveListChangedEvent += new LogicalDriveListChanged( this.logicalDriveListChanged );
			mpioInterface.LogicalDriveChangedEvent += new LogicalDriveChanged( this.logicalDriveChanged);
												
			// Start up the thread
			mpioInterface.Start();
		}

				
		/// <summary>
		/// Called when the mpio interface detects that a drives information
		/// has been updated.
		/// </summary>
        
		private void logicalDriveChanged(  MpioWmiInterface mpioInterface,  MpioWmiLogicalDrive ldData )
		{
			// The serial number has to be a key added by the latest list change; the row found
			// there is given the new data and redrawn at once, without a relayout.
			LogicalDriveItem ldItem = (LogicalDriveItem) htLogicalDrives[ldData.SerialNumber];
			ldItem.LogicalDrive = ldData;
			ldItem.Refresh();
		}
		
		/// <summary>
		/// Called when the mpio interface detects a difference in the
		/// logical drive list.
		/// </summary>
		
		private void logicalDriveListChanged(  MpioWmiInterface mpioInterface,  Hashtable logicalDrives )
		{
			// Held while the pool and htLogicalDrives are rewritten so layoutList, which takes the
			// same lock, never runs midway.
			lock( ldLock ) 
			{	
				Console.WriteLine("Got new drives - " + logicalDrives.Count);

				// Clear whatever is currently being displayed
				foreach(LogicalDriveItem item in alLogicalDrives)
				{
					// Emptying every row first means rows past the new count end up with no drive
					// and are hidden by the next layout.
					item.LogicalDrive = null;
				}
				
				// Are we  able to add all the logical drives into our list
				// box? 
				// Append them to the list of logical drives in order by alias
				ArrayList sortedList = new ArrayList(logicalDrives.Values);
				// Sorted with the drives' own comparison, so row order follows that order rather
				// than the Hashtable's.
				sortedList.Sort();
				
				htLogicalDrives.Clear();
				
				for(int i = 0;i < sortedList.Count;i ++)
				{				
					LogicalDriveItem ldItem = (LogicalDriveItem) alLogicalDrives[i];
					MpioWmiLogicalDrive ld = (MpioWmiLogicalDrive) sortedList[i];
					
					ldItem.LogicalDrive = ld;
					
					// Hashtable.Add throws ArgumentException if two drives share a serial number.
					htLogicalDrives.Add(ld.SerialNumber, ldItem);
					
					// Hmm, something is wrong, let's get out of this
					if( i == MAX_LDS - 1 )
					{
						Console.WriteLine("Max number of logical drives reached!");
						break;
					}
				}
				
				layoutRequired = true;
			}
			
			// Called outside the lock; the actual repositioning waits for the timer because only
			// layoutRequired was set.
			panLogicalDrives.Refresh();
			
			// changeState leaves connState at CONNECTING on a connected event, so the first drive
			// list is what brings the drive view in front of the message panel.
			if( connState == SvpmConnectionState.CON_STATE_CONNECTING )
			{
				grpMain.BringToFront();
				connState = SvpmConnectionState.CON_STATE_CONNECTED;
			}
		}
		
		/// <summary>
		/// Counts rows that layoutList made visible, so it gives the right number only after a
		/// layout pass.
		/// </summary>
		private void updateNumberDrives()
		{
			int count = 0;
			
			foreach(LogicalDriveItem item in alLogicalDrives)
			{
				if( item.Visible == true )
				{
					count++;
				}
			}
			
			lblNumTotalLogicalDrives.Text = "(" + count + ")";
		}
		
		/// <summary>
		/// Go through all the logical drive items, set their position
		/// and dimensions so that there is exactly one next to another.
		/// Update backrounds to grey, white.
		/// </summary>
		public void layoutList()
		{
			lock(ldLock)
			{
				Console.WriteLine("Laying out the list!");
				
				int visibleHeight = 0;
				
				int visibleCount = 0;
				
				panLogicalDrives.SuspendLayout();
								
				// Lay out all our controls nicely
				foreach( LogicalDriveItem item in alLogicalDrives)
				{
					// AutoScrollPosition.Y is zero or negative when scrolled, so items are placed
					// in scrolled coordinates. Only visible items advance visibleHeight, so hidden
					// items sit on the next visible one.
					item.Location = new Point(0, visibleHeight + panLogicalDrives.AutoScrollPosition.Y);
					// Rows are stacked by each row's heightNeeded; with visible heights 40 and 30
					// the rows sit at 0 and 40, and a hidden row between them would also sit at
					// 40.
					item.Size = new Size(item.Width, item.heightNeeded);
					
					if( item.LogicalDrive == null )
					{
						item.Visible = false;
					}
					else
					{
						item.Visible = true;
						visibleHeight += item.heightNeeded;
						
						// Post-increment makes the first visible row Gainsboro, the second
						// WhiteSmoke, and so on, with hidden rows not breaking the alternation.
						if( ((visibleCount++) % 2) == 0 )
						{					
							item.BackColor = Color.Gainsboro;
						}
						else
						{
							item.BackColor = Color.WhiteSmoke;
						}													
					}
				}
			
				int width = 0;
				
				// Once visible rows fill the panel height all rows get the fixed width 421;
				// otherwise they take the panel width less 2, which is 437 for the 439-wide panel.
				if( visibleHeight >= panLogicalDrives.Height )
				{
					width = 421;
				}
				else
				{
					width = panLogicalDrives.Width - 2;
				}
				
				foreach( LogicalDriveItem item in alLogicalDrives)
				{
					item.Size = new Size(width, item.Size.Height);
				}
				
				panLogicalDrives.ResumeLayout(true);
			}
		}

		//
		// State Info
		//
		private void changeState(SvpmConnectionState newState)
		{
			// Each failure or connecting state writes its text to the message labels and raises
			// grpMessages over the drive view.
			if( newState == SvpmConnectionState.CON_STATE_CONNECTING )
			{
				lblMessageTitle.Text = "Connecting...";
				lblMessageDetails.Text = "Please wait while we establish a connection with the host.";
				grpMessages.BringToFront();	
			
			}
			else if ( newState == SvpmConnectionState.CON_STATE_CONNECTED )
			{
				// Returns before connState is stored; the drive view is raised later by
				// logicalDriveListChanged.
				return;
			}
			else if ( newState == SvpmConnectionState.CON_STATE_ERROR )
			{
				lblMessageTitle.Text = "Could Not Connect";
				lblMessageDetails.Text = "A connection could not be established with the specified host system.  The system might not exist, or you might not have access rights.";
				grpMessages.BringToFront();
			
			}
			else if ( newState == SvpmConnectionState.CON_STATE_MPIO_NOT_FOUND )
			{
				lblMessageTitle.Text = "Could Not Find " + VersionInfo.SvpmProductName;
				lblMessageDetails.Text = "The " + VersionInfo.SvpmProductName + " driver could not be found on the specified host system.";
				grpMessages.BringToFront();
			}
			
			connState = newState;
		}

		private void lnkChangeHost_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
	
			Console.WriteLine("Change host linked clicked.");
	
			SelectHostForm frmHost = new SelectHostForm(hostName);
    
			DialogResult result;

			// Show the dialog modally and determine if DialogResult = OK.
			result = frmHost.ShowDialog();
			
			Console.WriteLine(result);
			
			if (result.Equals(DialogResult.OK))
			{
				Console.WriteLine("returned from show dialog: " + frmHost.newHost);
				
				// An empty entry means the local machine, written with a leading double backslash.
				if( frmHost.newHost == "" )
				{
				    frmHost.newHost = @"\\" + Environment.MachineName;
				}
			    else 
			    {
					// A name not starting with a double backslash gets one, so server1 becomes
					// \\server1.
					if( frmHost.newHost.IndexOf(@"\\") != 0 )
					{
						frmHost.newHost = @"\\" + frmHost.newHost; // fixup if they didn't type it			
					}
			    }
			    
			    // Only an OK result starts a new session; cancelling keeps the current connection.
			    startNewSession(frmHost.newHost);
			} 
			    else 
			{
				Console.WriteLine("returned from show dialog: canceled.");
			}
			frmHost.Dispose();
		
		}

		private void lnkAdvancedConfiguration_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			Console.WriteLine("advanced.");
			
			// The dialog gets this form, so it can reach public members such as mpioInterface.
			AdvancedConfigForm frmAdvanced = new AdvancedConfigForm(this);
			
			DialogResult result;

			// Show the dialog modally and determine if DialogResult = OK.
			result = frmAdvanced.ShowDialog();
			frmAdvanced.Dispose();
			
			Console.WriteLine(result);
			
			if (result.Equals(DialogResult.OK))
			{
				Console.WriteLine("returned from show dialog: ok");
			} 
			    else 
			{
				Console.WriteLine("returned from show dialog: canceled.");
			}
		}
		
		/// <summary>
		/// SynchronizingObject is this form, so the tick runs on the form's thread and may touch
		/// controls; layoutList must precede updateNumberDrives because the count reads Visible.
		/// </summary>
		private void tmrLayout_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			if(layoutRequired)
			{	
				layoutList();
				updateNumberDrives();
				layoutRequired = false;
			}
		}

		//////////////////
		// Constructors
		//////////////////

		
		/// 
		/// CONSTRUCTOR
		///
		public SvpmMainForm()
		{
			InitializeComponent();
			// Replaces the title text set in InitializeComponent.
			Text = VersionInfo.SvpmProductName;

			// The images the drive rows draw ship with the form's resources.
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SvpmMainForm));
			clusterImage = (Image)resources.GetObject("clusterImage");
			radioOnImage = (Image)resources.GetObject("radioOnImage");
			radioOffImage = (Image)resources.GetObject("radioOffImage");
			
			// Set up the logical drives list
			alLogicalDrives = new ArrayList();
			htLogicalDrives = new Hashtable();

			// Create a number of logical drive items that we will use to populate the list view
			ldLock = new object();
			
			int YPos = 5;
			
			// All MAX_LDS rows are added to the panel up front and only reassigned later, so list
			// changes never create or dispose controls.
			for(int i = 0;i < MAX_LDS;i ++)
			{
				LogicalDriveItem ldItem = new LogicalDriveItem();
				ldItem.Location = new System.Drawing.Point(5, YPos);
				YPos += ldItem.Size.Height;			
				
				panLogicalDrives.Controls.Add(ldItem);
				alLogicalDrives.Add(ldItem);
			}
			
			// Rows have no drive at this point, so this first pass hides them all until a list
			// arrives.
			layoutList();			

			// The window opens on the local host, written as Change Host writes an empty entry.
			startNewSession(@"\\" + Environment.MachineName);
		}
		
		protected override void Dispose( bool disposing )
		{
			// The interface is stopped whether or not managed disposal was requested.
			if( mpioInterface != null )
			{
				mpioInterface.Stop();
			}
		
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
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SvpmMainForm));
			this.grpManagingHost = new GradientBox.Grouper();
			this.lnkChangeHost = new System.Windows.Forms.LinkLabel();
			this.lblHostName = new System.Windows.Forms.Label();
			this.lblManagingHost = new System.Windows.Forms.Label();
			this.grpMain = new GradientBox.Grouper();
			this.btnClose = new System.Windows.Forms.Button();
			this.grpLogicalDrives = new GradientBox.Grouper();
			this.lblNumTotalLogicalDrives = new System.Windows.Forms.Label();
			this.panLogicalDrives = new System.Windows.Forms.Panel();
			this.lblLogicalDrives = new System.Windows.Forms.Label();
			this.grpLogicalDrivesLine = new GradientBox.Grouper();
			this.grpSettings = new GradientBox.Grouper();
			this.picSvpm = new System.Windows.Forms.PictureBox();
			this.lnkTechSupport = new System.Windows.Forms.LinkLabel();
			this.lnkAdvancedConfiguration = new System.Windows.Forms.LinkLabel();
			this.ilstPlusMinus = new System.Windows.Forms.ImageList(this.components);
			this.grpMessages = new GradientBox.Grouper();
			this.lblMessageDetails = new System.Windows.Forms.Label();
			this.lblMessageTitle = new System.Windows.Forms.Label();
			this.tmrLayout = new System.Timers.Timer();
			this.grpManagingHost.SuspendLayout();
			this.grpMain.SuspendLayout();
			this.grpLogicalDrives.SuspendLayout();
			this.grpSettings.SuspendLayout();
			this.grpMessages.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.tmrLayout)).BeginInit();
			this.SuspendLayout();
			// 
			// grpManagingHost
			// 
			this.grpManagingHost.BackgroundColor = System.Drawing.Color.White;
			this.grpManagingHost.BackgroundGradientColor = System.Drawing.Color.LightGray;
			this.grpManagingHost.BackgroundGradientMode = GradientBox.Grouper.GroupBoxGradientMode.ForwardDiagonal;
			this.grpManagingHost.BorderColor = System.Drawing.Color.Black;
			this.grpManagingHost.BorderThickness = 1F;
			this.grpManagingHost.Controls.Add(this.lnkChangeHost);
			this.grpManagingHost.Controls.Add(this.lblHostName);
			this.grpManagingHost.Controls.Add(this.lblManagingHost);
			this.grpManagingHost.CustomGroupBoxColor = System.Drawing.Color.White;
			this.grpManagingHost.DockPadding.All = 20;
			this.grpManagingHost.GroupImage = null;
			this.grpManagingHost.GroupTitle = "";
			this.grpManagingHost.Location = new System.Drawing.Point(8, 0);
			this.grpManagingHost.Name = "grpManagingHost";
			this.grpManagingHost.PaintGroupBox = false;
			this.grpManagingHost.RoundCorners = 10;
			this.grpManagingHost.ShadowColor = System.Drawing.Color.DarkGray;
			this.grpManagingHost.ShadowControl = true;
			this.grpManagingHost.ShadowThickness = 3;
			this.grpManagingHost.Size = new System.Drawing.Size(680, 48);
			this.grpManagingHost.TabIndex = 0;
			// 
			// lnkChangeHost
			// 
			this.lnkChangeHost.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lnkChangeHost.Location = new System.Drawing.Point(576, 19);
			this.lnkChangeHost.Name = "lnkChangeHost";
			this.lnkChangeHost.Size = new System.Drawing.Size(88, 24);
			this.lnkChangeHost.TabIndex = 2;
			this.lnkChangeHost.TabStop = true;
			this.lnkChangeHost.Text = "Change Host";
			this.lnkChangeHost.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkChangeHost_LinkClicked);
			// 
			// lblHostName
			// 
			this.lblHostName.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblHostName.Location = new System.Drawing.Point(128, 19);
			this.lblHostName.Name = "lblHostName";
			this.lblHostName.Size = new System.Drawing.Size(432, 24);
			this.lblHostName.TabIndex = 1;
			this.lblHostName.Text = "somehost.example";
			// 
			// lblManagingHost
			// 
			this.lblManagingHost.AutoSize = true;
			this.lblManagingHost.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblManagingHost.Location = new System.Drawing.Point(16, 19);
			this.lblManagingHost.Name = "lblManagingHost";
			this.lblManagingHost.Size = new System.Drawing.Size(105, 18);
			this.lblManagingHost.TabIndex = 0;
			this.lblManagingHost.Text = "Managing Host:";
			// 
			// grpMain
			// 
			this.grpMain.BackgroundColor = System.Drawing.Color.White;
			this.grpMain.BackgroundGradientColor = System.Drawing.Color.Silver;
			this.grpMain.BackgroundGradientMode = GradientBox.Grouper.GroupBoxGradientMode.BackwardDiagonal;
			this.grpMain.BorderColor = System.Drawing.Color.Black;
			this.grpMain.BorderThickness = 1F;
			this.grpMain.Controls.Add(this.btnClose);
			this.grpMain.Controls.Add(this.grpLogicalDrives);
			this.grpMain.Controls.Add(this.grpSettings);
			this.grpMain.CustomGroupBoxColor = System.Drawing.Color.White;
			this.grpMain.DockPadding.All = 20;
			this.grpMain.GroupImage = null;
			this.grpMain.GroupTitle = "";
			this.grpMain.Location = new System.Drawing.Point(8, 48);
			this.grpMain.Name = "grpMain";
			this.grpMain.PaintGroupBox = false;
			this.grpMain.RoundCorners = 10;
			this.grpMain.ShadowColor = System.Drawing.Color.DarkGray;
			this.grpMain.ShadowControl = true;
			this.grpMain.ShadowThickness = 3;
			this.grpMain.Size = new System.Drawing.Size(680, 440);
			this.grpMain.TabIndex = 1;
			// 
			// btnClose
			// 
			this.btnClose.BackColor = System.Drawing.Color.Gray;
			this.btnClose.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnClose.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnClose.ForeColor = System.Drawing.Color.White;
			this.btnClose.Location = new System.Drawing.Point(564, 404);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(96, 24);
			this.btnClose.TabIndex = 2;
			this.btnClose.Text = "&Close";
			this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
			// 
			// grpLogicalDrives
			// 
			this.grpLogicalDrives.BackgroundColor = System.Drawing.Color.White;
			this.grpLogicalDrives.BackgroundGradientColor = System.Drawing.Color.White;
			this.grpLogicalDrives.BackgroundGradientMode = GradientBox.Grouper.GroupBoxGradientMode.None;
			this.grpLogicalDrives.BorderColor = System.Drawing.Color.Black;
			this.grpLogicalDrives.BorderThickness = 1F;
			this.grpLogicalDrives.Controls.Add(this.lblNumTotalLogicalDrives);
			this.grpLogicalDrives.Controls.Add(this.panLogicalDrives);
			this.grpLogicalDrives.Controls.Add(this.lblLogicalDrives);
			this.grpLogicalDrives.Controls.Add(this.grpLogicalDrivesLine);
			this.grpLogicalDrives.CustomGroupBoxColor = System.Drawing.Color.White;
			this.grpLogicalDrives.DockPadding.All = 20;
			this.grpLogicalDrives.GroupImage = null;
			this.grpLogicalDrives.GroupTitle = "";
			this.grpLogicalDrives.Location = new System.Drawing.Point(200, 12);
			this.grpLogicalDrives.Name = "grpLogicalDrives";
			this.grpLogicalDrives.PaintGroupBox = false;
			this.grpLogicalDrives.RoundCorners = 10;
			this.grpLogicalDrives.ShadowColor = System.Drawing.Color.DarkGray;
			this.grpLogicalDrives.ShadowControl = true;
			this.grpLogicalDrives.ShadowThickness = 3;
			this.grpLogicalDrives.Size = new System.Drawing.Size(464, 384);
			this.grpLogicalDrives.TabIndex = 1;
			// 
			// lblNumTotalLogicalDrives
			// 
			this.lblNumTotalLogicalDrives.AutoSize = true;
			this.lblNumTotalLogicalDrives.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblNumTotalLogicalDrives.Location = new System.Drawing.Point(104, 16);
			this.lblNumTotalLogicalDrives.Name = "lblNumTotalLogicalDrives";
			this.lblNumTotalLogicalDrives.Size = new System.Drawing.Size(21, 18);
			this.lblNumTotalLogicalDrives.TabIndex = 4;
			this.lblNumTotalLogicalDrives.Text = "(3)";
			// 
			// panLogicalDrives
			// 
			this.panLogicalDrives.AutoScroll = true;
			this.panLogicalDrives.AutoScrollMinSize = new System.Drawing.Size(420, 0);
			this.panLogicalDrives.BackColor = System.Drawing.Color.WhiteSmoke;
			this.panLogicalDrives.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panLogicalDrives.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.panLogicalDrives.Location = new System.Drawing.Point(9, 48);
			this.panLogicalDrives.Name = "panLogicalDrives";
			this.panLogicalDrives.Size = new System.Drawing.Size(439, 320);
			this.panLogicalDrives.TabIndex = 3;
			// 
			// lblLogicalDrives
			// 
			this.lblLogicalDrives.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblLogicalDrives.Location = new System.Drawing.Point(8, 16);
			this.lblLogicalDrives.Name = "lblLogicalDrives";
			this.lblLogicalDrives.Size = new System.Drawing.Size(96, 16);
			this.lblLogicalDrives.TabIndex = 1;
			this.lblLogicalDrives.Text = "Logical Drives";
			// 
			// grpLogicalDrivesLine
			// 
			this.grpLogicalDrivesLine.BackgroundColor = System.Drawing.Color.DarkGray;
			this.grpLogicalDrivesLine.BackgroundGradientColor = System.Drawing.Color.White;
			this.grpLogicalDrivesLine.BackgroundGradientMode = GradientBox.Grouper.GroupBoxGradientMode.Horizontal;
			this.grpLogicalDrivesLine.BorderColor = System.Drawing.Color.Transparent;
			this.grpLogicalDrivesLine.BorderThickness = 1F;
			this.grpLogicalDrivesLine.CustomGroupBoxColor = System.Drawing.Color.White;
			this.grpLogicalDrivesLine.DockPadding.All = 20;
			this.grpLogicalDrivesLine.GroupImage = null;
			this.grpLogicalDrivesLine.GroupTitle = "";
			this.grpLogicalDrivesLine.Location = new System.Drawing.Point(9, 27);
			this.grpLogicalDrivesLine.Name = "grpLogicalDrivesLine";
			this.grpLogicalDrivesLine.PaintGroupBox = false;
			this.grpLogicalDrivesLine.RoundCorners = 3;
			this.grpLogicalDrivesLine.ShadowColor = System.Drawing.Color.DarkGray;
			this.grpLogicalDrivesLine.ShadowControl = false;
			this.grpLogicalDrivesLine.ShadowThickness = 3;
			this.grpLogicalDrivesLine.Size = new System.Drawing.Size(440, 14);
			this.grpLogicalDrivesLine.TabIndex = 2;
			// 
			// grpSettings
			// 
			this.grpSettings.BackgroundColor = System.Drawing.Color.White;
			this.grpSettings.BackgroundGradientColor = System.Drawing.Color.White;
			this.grpSettings.BackgroundGradientMode = GradientBox.Grouper.GroupBoxGradientMode.None;
			this.grpSettings.BorderColor = System.Drawing.Color.Black;
			this.grpSettings.BorderThickness = 1F;
			this.grpSettings.Controls.Add(this.picSvpm);
			this.grpSettings.Controls.Add(this.lnkTechSupport);
			this.grpSettings.Controls.Add(this.lnkAdvancedConfiguration);
			this.grpSettings.CustomGroupBoxColor = System.Drawing.Color.White;
			this.grpSettings.DockPadding.All = 20;
			this.grpSettings.GroupImage = null;
			this.grpSettings.GroupTitle = "";
			this.grpSettings.Location = new System.Drawing.Point(12, 12);
			this.grpSettings.Name = "grpSettings";
			this.grpSettings.PaintGroupBox = false;
			this.grpSettings.RoundCorners = 10;
			this.grpSettings.ShadowColor = System.Drawing.Color.Gray;
			this.grpSettings.ShadowControl = true;
			this.grpSettings.ShadowThickness = 3;
			this.grpSettings.Size = new System.Drawing.Size(176, 384);
			this.grpSettings.TabIndex = 0;
			// 
			// picSvpm
			// 
			this.picSvpm.Location = new System.Drawing.Point(9, 24);
			this.picSvpm.Name = "picSvpm";
			this.picSvpm.Size = new System.Drawing.Size(155, 235);
			this.picSvpm.TabIndex = 10;
			this.picSvpm.TabStop = false;
			// 
			// lnkTechSupport
			// 
			this.lnkTechSupport.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lnkTechSupport.Location = new System.Drawing.Point(8, 352);
			this.lnkTechSupport.Name = "lnkTechSupport";
			this.lnkTechSupport.Size = new System.Drawing.Size(152, 16);
			this.lnkTechSupport.TabIndex = 9;
			this.lnkTechSupport.TabStop = true;
			this.lnkTechSupport.Text = "Tech Support";
			this.lnkTechSupport.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkTechSupport_LinkClicked);
			// 
			// lnkAdvancedConfiguration
			// 
			this.lnkAdvancedConfiguration.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lnkAdvancedConfiguration.Location = new System.Drawing.Point(8, 328);
			this.lnkAdvancedConfiguration.Name = "lnkAdvancedConfiguration";
			this.lnkAdvancedConfiguration.Size = new System.Drawing.Size(152, 16);
			this.lnkAdvancedConfiguration.TabIndex = 8;
			this.lnkAdvancedConfiguration.TabStop = true;
			this.lnkAdvancedConfiguration.Text = "Advanced Configuration";
			this.lnkAdvancedConfiguration.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkAdvancedConfiguration_LinkClicked);
			// 
			// ilstPlusMinus
			// 
			this.ilstPlusMinus.ImageSize = new System.Drawing.Size(11, 11);
			this.ilstPlusMinus.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilstPlusMinus.ImageStream")));
			this.ilstPlusMinus.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// grpMessages
			// 
			this.grpMessages.BackgroundColor = System.Drawing.Color.White;
			this.grpMessages.BackgroundGradientColor = System.Drawing.Color.Silver;
			this.grpMessages.BackgroundGradientMode = GradientBox.Grouper.GroupBoxGradientMode.ForwardDiagonal;
			this.grpMessages.BorderColor = System.Drawing.Color.Black;
			this.grpMessages.BorderThickness = 1F;
			this.grpMessages.Controls.Add(this.lblMessageDetails);
			this.grpMessages.Controls.Add(this.lblMessageTitle);
			this.grpMessages.CustomGroupBoxColor = System.Drawing.Color.White;
			this.grpMessages.DockPadding.All = 20;
			this.grpMessages.GroupImage = null;
			this.grpMessages.GroupTitle = "";
			this.grpMessages.Location = new System.Drawing.Point(8, 48);
			this.grpMessages.Name = "grpMessages";
			this.grpMessages.PaintGroupBox = false;
			this.grpMessages.RoundCorners = 10;
			this.grpMessages.ShadowColor = System.Drawing.Color.DarkGray;
			this.grpMessages.ShadowControl = true;
			this.grpMessages.ShadowThickness = 3;
			this.grpMessages.Size = new System.Drawing.Size(680, 440);
			this.grpMessages.TabIndex = 2;
			// 
			// lblMessageDetails
			// 
			this.lblMessageDetails.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblMessageDetails.Location = new System.Drawing.Point(8, 200);
			this.lblMessageDetails.Name = "lblMessageDetails";
			this.lblMessageDetails.Size = new System.Drawing.Size(664, 72);
			this.lblMessageDetails.TabIndex = 2;
			this.lblMessageDetails.Text = "Please wait while we establish a connection with the host.";
			this.lblMessageDetails.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// lblMessageTitle
			// 
			this.lblMessageTitle.Font = new System.Drawing.Font("Arial", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblMessageTitle.Location = new System.Drawing.Point(16, 160);
			this.lblMessageTitle.Name = "lblMessageTitle";
			this.lblMessageTitle.Size = new System.Drawing.Size(656, 32);
			this.lblMessageTitle.TabIndex = 1;
			this.lblMessageTitle.Text = "Connecting...";
			this.lblMessageTitle.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// tmrLayout
			// 
			this.tmrLayout.Enabled = true;
			this.tmrLayout.SynchronizingObject = this;
			this.tmrLayout.Elapsed += new System.Timers.ElapsedEventHandler(this.tmrLayout_Elapsed);
			// 
			// SvpmMainForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.White;
			this.ClientSize = new System.Drawing.Size(704, 501);
			this.Controls.Add(this.grpMain);
			this.Controls.Add(this.grpManagingHost);
			this.Controls.Add(this.grpMessages);
			this.Name = "SvpmMainForm";
			this.Text = "TODO: product name";
			this.grpManagingHost.ResumeLayout(false);
			this.grpMain.ResumeLayout(false);
			this.grpLogicalDrives.ResumeLayout(false);
			this.grpSettings.ResumeLayout(false);
			this.grpMessages.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.tmrLayout)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			// Runs the message loop until btnClose_Click calls Application.Exit or the form
			// closes.
			Application.Run(new SvpmMainForm());
		}

		private void lnkTechSupport_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			Console.WriteLine("tech support.");
			
			// The result is only logged; nothing else depends on it.
			TechSupport frmTechSupport= new TechSupport(this);
			
			DialogResult result;

			// Show the dialog modally and determine if DialogResult = OK.
			result = frmTechSupport.ShowDialog();
			frmTechSupport.Dispose();
			
			Console.WriteLine(result);
			
			if (result.Equals(DialogResult.OK))
			{
				Console.WriteLine("returned from show dialog: ok");
			} 
			    else 
			{
				Console.WriteLine("returned from show dialog: canceled.");
			}
		}
	}
}
