/*
 * Polls a local or remote host over WMI for multipath disk data and hands the results to listeners
 * through events. Start launches a main thread. It checks the connection and that MPIO is present,
 * reads the Windows folders and driver version, and raises ConnectionEstablishedEvent. It then
 * starts a volume thread and a performance thread, and rebuilds the logical-drive table every ten
 * seconds. The table is keyed by serial number: it is built from the LD info class, filled in from
 * MPIO_DISK_INFO, MPIO_GET_DESCRIPTOR and Win32_DiskDrive, and then joined by disk index to the
 * volume-letter and performance caches the side threads keep. Setter methods invoke WMI methods on
 * the methods class, and Stop ends all three loops through a shared flag plus Thread.Interrupt.
 */
using System;
using System.Collections;
using System.Management;
using System.Threading;

using System.Text;
using System.Windows.Forms;

namespace csgui
{
	/// <summary>
	/// Contains all of the MPIO specific Windows Management Instrumentation 
	/// functions supported by csgui.
	/// </summary>
	public class MpioWmiInterface
	{
		/// <summary>
		/// These three display strings are also the keys of mPathSelectionPolicyValues, so
		/// GetPathSelectionPolicyValue and GetPathSelectionPolicyDescription accept exactly this
		/// text; updateSvpmLdInfo writes the same literal text into each drive's
		/// PathSelectionPolicy.
		/// </summary>
		public static string FailoverString = "Failover";
		public static string FailoverFailbackString = "Failover/Failback";
		public static string RoundRobinString = "Round Robin";

		//represents the current structure of logical drives
		private Hashtable mLogicalDrives;

		//A mapping from driveIndex -> String

		private Hashtable mVolumeNames;

		//A mapping from
		//0 indexed driveIndex -> MpioWmiRawDiskPerformance
		private Hashtable mPerfInfo;

		//policy number-> Path selection Policy description
		private Hashtable mPathSelectionPolicyValues;
		/// <summary>
		/// Sleep periods in milliseconds: the main thread rebuilds the drive table every 10 s, the
		/// volume thread reloads drive letters every 60 s, and the performance thread samples
		/// counters every 2 s.
		/// </summary>
		private const int UPDATE_TIME_ALLINFO = 10000;
		private const int UPDATE_TIME_VOLUMES = 60000;
		private const int UPDATE_TIME_PERF = 2000;

		/// <summary>
		/// After a failed volume or performance poll the thread waits only 500 ms, for up to 20
		/// failures in a row; the 21st consecutive failure goes back to the normal period, and any
		/// success resets the count.
		/// </summary>
		private const int UPDATE_TIME_FAST_RETRY = 500;
		private const int NUM_FAST_RETRIES = 20;

		/// <summary>
		/// Used as the server part of both ManagementPath objects, so one value decides which host
		/// every query in this class reaches.
		/// </summary>
		private string mHostServer;

		/// <summary>
		/// Guards only the mVolumeNames reference, which the volume thread swaps and
		/// updateStructure reads on the main thread.
		/// </summary>
		private object volumeLock;

		//these three are not thread safe internally, but are never modified
		//after construction.
		private bool errorDuringConnect;
		/// <summary>
		/// Both paths are set once in the constructor; if building either throws,
		/// errorDuringConnect is set and Start raises ConnectionErrorEvent instead of starting any
		/// thread.
		/// </summary>
		private ManagementPath mgmtPathRootWmi;
		private ManagementPath mgmtPathRootCimv2;

		//ManagementScope is thread-safe internally.
		private ManagementScope mgmtScopeWmi;
		private ManagementScope mgmtScopeCimv2;

		/// <summary>
		/// Read by all three polling loops; Stop sets it before interrupting, so a thread woken
		/// from Sleep sees it on its next check and returns. Start resets it to false.
		/// </summary>
		private bool stopAllThreads;

		/// <summary>
		/// Start creates only mainThread; the other two are created by mainThread, and only after
		/// the connection and MPIO checks pass.
		/// </summary>
		private Thread mainThread;
		private Thread volumeThread;
		private Thread perfThread;

		/// <summary>
		/// Apart from the ConnectionErrorEvent that Start raises directly, these are raised from
		/// the worker threads, so handlers run on those threads. Each is invoked without a null
		/// check, so a listener is expected to be attached before Start.
		/// </summary>
		public event ConnectionEstablished ConnectionEstablishedEvent;
		public event ConnectionNoMpio NoMpioEvent;
		public event ConnectionError ConnectionErrorEvent;
		public event LogicalDriveListChanged LogicalDriveListChangedEvent;
		public event LogicalDriveChanged LogicalDriveChangedEvent;

		/// <summary>
		/// Defaults that stay in use if the Win32_OperatingSystem query fails; getMpioVersionInfo
		/// builds the driver file path from windowsSystemDirectory, so it must run after
		/// getWindowsDirectory.
		/// </summary>
		private string windowsDirectory = @"C:\WINDOWS";
		private string windowsSystemDirectory = @"C:\WINDOWS\System32";
		/// <summary>
		/// Filled on the main thread before ConnectionEstablishedEvent is raised; mpioVersion stays
		/// "unknown" if the file lookup fails, and getDsmVersionInfo replaces svdsmVersion with
		/// "n/a".
		/// </summary>
		public string mpioVersion = "unknown";
		public string svdsmVersion = "unknown";

		/// <summary>
		/// Builds the lookup tables and the two WMI scopes without issuing any query; a host that
		/// cannot be reached surfaces later, in testWmiConnection on the main thread.
		/// </summary>
		public MpioWmiInterface(string hostServer)
		{
			Console.WriteLine("New MpioWmiInterface for " + hostServer);
			mHostServer = hostServer;
			mLogicalDrives = new Hashtable();
			mPerfInfo = new Hashtable();
			mPathSelectionPolicyValues = new Hashtable();
			// mVolumeNames is not created here: it stays null until the volume thread's first
			// successful poll, and updateStructure reads null as volumes not loaded yet.
			volumeLock = new object();

			stopAllThreads = false;

			mainThread = null;
			volumeThread = null;
			perfThread = null;

			errorDuringConnect = false;

			//set path selection policy values
			MpioWmiPathSelectionPolicyInformation failover = new MpioWmiPathSelectionPolicyInformation();
			// 257, 258 and 513 are the numeric policy values this class reads from and passes to
			// WMI; DiagnosticDump and updateSvpmLdInfo translate the same three numbers to names.
			failover.policyNumber = 257;
			failover.policyDescription = "An initial path is chosen "
				+ "arbitrarily.  If this path fails, I/O will failover "
				+ "to the next available path.  If the previous path comes "
				+ "back online, I/O does not failback to the previous path.";

			MpioWmiPathSelectionPolicyInformation failoverFailback = new MpioWmiPathSelectionPolicyInformation();
			failoverFailback.policyNumber = 258;
			failoverFailback.policyDescription = "The Preferred Path is the default " 
				+ "path for I/O.  If this path fails, I/O will failover to "
				+ "the next available path.  If the Preferred Path becomes "
				+ "available again, I/O will failback to the Preferred Path.";

			MpioWmiPathSelectionPolicyInformation roundRobin = new MpioWmiPathSelectionPolicyInformation();
			roundRobin.policyNumber = 513;
			roundRobin.policyDescription = "I/O is distributed among all "
				+ "healthy paths in a round robin fashion.";

			// Hashtable.Add throws on a duplicate key, so the three display strings must stay
			// distinct or the constructor fails.
			mPathSelectionPolicyValues.Add(
				MpioWmiInterface.FailoverString, failover);

			mPathSelectionPolicyValues.Add(
				MpioWmiInterface.FailoverFailbackString, failoverFailback);

			mPathSelectionPolicyValues.Add(
				MpioWmiInterface.RoundRobinString, roundRobin);


			try
			{
				// The path first takes the host, then NamespacePath picks root\wmi for the MPIO
				// classes or root\cimv2 for the Win32 classes; queries choose the scope that
				// matches their class.
				mgmtPathRootWmi = new ManagementPath(mHostServer);
				mgmtPathRootWmi.NamespacePath = @"root\wmi";
				mgmtScopeWmi = new ManagementScope(mgmtPathRootWmi);

				mgmtPathRootCimv2 = new ManagementPath(mHostServer);
				mgmtPathRootCimv2.NamespacePath = @"root\cimv2";
				mgmtScopeCimv2 = new ManagementScope(mgmtPathRootCimv2);


			}
			catch (Exception e)
			{
				// Only recorded here; Start checks the flag and reports the failure through
				// ConnectionErrorEvent.
				errorDuringConnect = true;
				Console.WriteLine("error in MpioWmiInterface function - " + e);
			}
		}

		#region Public Accessors

		/// <summary>
		/// Writes a text report of raw WMI data on the caller's thread: config info,
		/// MPIO_DISK_INFO, the LD info class, MPIO_GET_DESCRIPTOR and Win32_DiskDrive, in that
		/// order. It reads WMI directly and does not touch the cached drive table. Each section is
		/// flushed, so if a later query throws and the exception reaches the caller, the earlier
		/// sections are already in the stream.
		/// </summary>
		public void DiagnosticDump(System.IO.StreamWriter outStream)
		{
			MpioWmiConfigInfo config = new MpioWmiConfigInfo();
			// UpdateConfigInfo can show a message box on failure; the values are printed either
			// way, with Valid showing whether they were read.
			UpdateConfigInfo(config);

			outStream.WriteLine("SVPM_CONFIG_INFO");
			outStream.WriteLine("");
			outStream.WriteLine("	Active......................: " + config.mActive);
			outStream.WriteLine("	Path Selection Policy.......: " + config.mPathSelectionPolicy);
			outStream.WriteLine("	Auto Balance Enabled........: " + config.mAutoBalanceEnabled);
			outStream.WriteLine("	Initial Rebalance Interval..: " + config.mInitialRebalanceInterval);
			outStream.WriteLine("	Rebalance Interval..........: " + config.mRebalanceInterval);
			outStream.WriteLine("	Valid.......................: " + config.mIsValid);
			outStream.WriteLine("	Is 32 Bit...................: " + config.mIs32Bit);
			outStream.WriteLine("");
			outStream.WriteLine("");

			ObjectQuery mgmtQueryMpioDiskInfo = new ObjectQuery(@"select * from MPIO_DISK_INFO");
			ManagementObjectSearcher mpioDiskInfoSearcher = new ManagementObjectSearcher(mgmtScopeWmi, mgmtQueryMpioDiskInfo);
			ManagementObjectCollection mpioDiskCollection = mpioDiskInfoSearcher.Get();
			outStream.WriteLine("MPIO_DISK_INFO");
			foreach (ManagementObject managementObject in mpioDiskCollection)
			{
				outStream.WriteLine("Number of drives: " + managementObject["NumberDrives"].ToString());
				ManagementBaseObject [] driveArray = (ManagementBaseObject[])managementObject["DriveInfo"];
				// When DriveInfo is null only the drive count is written for that instance.
				if (null != driveArray)
				{
					for (int i = 0; i < driveArray.Length; ++i)
					{
						outStream.WriteLine("");
						outStream.WriteLine("	DriveInfo......:");
						outStream.WriteLine("	DsmName........: " + driveArray[i]["DsmName"]);
						outStream.WriteLine("	Name...........:    " + driveArray[i]["Name"]);
						outStream.WriteLine("	Number of Paths: " + driveArray[i]["NumberPaths"]);
						outStream.WriteLine("	SerialNumber...:    " + driveArray[i]["SerialNumber"]);
						outStream.WriteLine("");
					}
				}
			}
			outStream.Flush();

			// SVPM_LD_INFO
			mgmtQueryMpioDiskInfo = new ObjectQuery(
				"select * from " 
				+ VersionInfo.VerSvpmLdInfo);
			mpioDiskInfoSearcher = new ManagementObjectSearcher(mgmtScopeWmi, mgmtQueryMpioDiskInfo);
			mpioDiskCollection = mpioDiskInfoSearcher.Get();
			outStream.WriteLine("");
			outStream.WriteLine("SVPM_LD_INFOs:");
			outStream.WriteLine("");
			{
				int numLis = 0;
				// Reading Count runs the query; if it throws, the section is printed as none
				// instead of ending the whole dump.
				try 
				{
					numLis = mpioDiskCollection.Count;
				}
				catch (Exception e) 
				{	
					numLis = 0;
				}
				if (numLis == 0)
				{
					outStream.WriteLine("...(none)...");
				}
				else
				{
					foreach (ManagementObject managementObject in mpioDiskCollection)
					{
						outStream.WriteLine("");
						outStream.WriteLine(VersionInfo.VerSvpmLdInfoStr + ":");
						string serialNumber = serialNumberFromInstanceName(managementObject["InstanceName"].ToString());
						outStream.WriteLine("Serial Number..........: " + serialNumber);
						outStream.WriteLine("Reservations in use....: " + managementObject["ReservationsInUse"]);
						string psp = managementObject["PathSelectionPolicy"].ToString();
						outStream.Write("Path Selection Policy..: " + psp + "(");
						// Prints the number followed by its name, for example 258 becomes
						// "258(Failover/Failback)"; any other number prints "(Unknown)".
						if (psp.Equals("257"))
						{
							outStream.WriteLine("Failover)");
						}		
						else if (psp.Equals("258"))
						{
							outStream.WriteLine("Failover/Failback)");
						}		
						else if (psp.Equals("513"))
						{
							outStream.WriteLine("Round Robin)");
						}		
						else 
						{
							outStream.WriteLine("Unknown)");
						}							
						outStream.WriteLine("NumberPaths............: " + managementObject["NumberPaths"]);
						outStream.WriteLine("CompanyName............: " + managementObject["CompanyName"]);
						{
							ManagementBaseObject [] pathArray = (ManagementBaseObject[])managementObject["Paths"];
							for (int i = 0; i < pathArray.Length; ++i)
							{
								outStream.WriteLine("");
								outStream.WriteLine("		PATH:");
								outStream.WriteLine("		PreferredPath...: " + pathArray[i]["PreferredPath"]);
								outStream.WriteLine("		ActivePath......: " + pathArray[i]["ActivePath"]);
								outStream.WriteLine("		ControllerNumber: " + pathArray[i]["ControllerNumber"]);
								outStream.WriteLine("		ControllerLabel.: " + pathArray[i]["ControllerLocation"]);
								outStream.WriteLine("		ControllerPort..: " + pathArray[i]["ControllerPort"]);
								outStream.WriteLine("		PortLabel.......: " + pathArray[i]["PortLocation"]);
								// Printed as port:bus:target:lun, the same four values that
								// SetPreferredPath takes.
								outStream.WriteLine("		ScsiAddress.....: " 
									+ pathArray[i]["Port"] + ":"
									+ pathArray[i]["Bus"] + ":"
									+ pathArray[i]["Target"] + ":"
									+ pathArray[i]["Lun"]);
								outStream.WriteLine("		PathIdentifier..: " + pathArray[i]["PathIdentifier"]);
								outStream.WriteLine("		PathHealth......: " + pathArray[i]["PathHealth"]);
							}
						}
					}
				}
			}
			outStream.Flush();

			// MPIO_GET_DESCRIPTOR
			mgmtQueryMpioDiskInfo = new ObjectQuery(@"select * from MPIO_GET_DESCRIPTOR");
			mpioDiskInfoSearcher = new ManagementObjectSearcher(mgmtScopeWmi, mgmtQueryMpioDiskInfo);
			mpioDiskCollection = mpioDiskInfoSearcher.Get();
			outStream.WriteLine("");
			outStream.WriteLine("MPIO_GET_DESCRIPTORs");
			{
				int numLis = 0;
				try 
				{
					numLis = mpioDiskCollection.Count;
				}
				catch (Exception e) 
				{	
					numLis = 0;
				}
				if (numLis == 0)
				{
					outStream.WriteLine("...(none)...");
				}
				else
				{
					foreach (ManagementObject managementObject in mpioDiskCollection)
					{
						outStream.WriteLine("");
						outStream.WriteLine("MPIO_GET_DESCRIPTOR:");
						outStream.WriteLine("NumberPdos...: " + managementObject["NumberPdos"]);
						string serialNumber = serialNumberFromInstanceName(managementObject["InstanceName"].ToString());
						outStream.WriteLine("Serial Number: " + serialNumber);
						outStream.WriteLine("DeviceName...: " + managementObject["DeviceName"]);
						outStream.WriteLine("InstanceName.: " + managementObject["InstanceName"]);
						{
							ManagementBaseObject [] pdoInfoArray = (ManagementBaseObject[])managementObject["PdoInformation"];
							for (int i = 0; i < pdoInfoArray.Length; ++i)
							{
								outStream.WriteLine("");
								outStream.WriteLine("	PDO:");
								outStream.WriteLine("	PathIdentifier: " + pdoInfoArray[i]["PathIdentifier"]);
								// ScsiAddress is an embedded object; its four fields are read as
								// text and joined in the same port:path:target:lun order.
								ManagementBaseObject scsiAddress = (ManagementBaseObject)pdoInfoArray[i]["ScsiAddress"];
								string portNumber = scsiAddress["PortNumber"].ToString();
								string scsiPathId = scsiAddress["ScsiPathId"].ToString();
								string targetId = scsiAddress["TargetId"].ToString();
								string lun = scsiAddress["Lun"].ToString();
								outStream.WriteLine("	Scsi Address..: " 
									+ portNumber + ":"
									+ scsiPathId + ":"
									+ targetId + ":"
									+ lun);
							}
						}
					}
				}
			}
			outStream.Flush();

			// Win32_DiskDrive
			mgmtQueryMpioDiskInfo = new ObjectQuery(@"select * from Win32_DiskDrive");
			mpioDiskInfoSearcher = new ManagementObjectSearcher(mgmtScopeCimv2, mgmtQueryMpioDiskInfo);
			mpioDiskCollection = mpioDiskInfoSearcher.Get();
			outStream.WriteLine("");
			outStream.WriteLine("Win32_DiskDrives");
			{
				int numLis = 0;
				try 
				{
					numLis = mpioDiskCollection.Count;
				}
				catch (Exception e) 
				{	
					numLis = 0;
				}
				if (numLis == 0)
				{
					outStream.WriteLine("...(none)...");
				}
				else
				{
					foreach (ManagementObject managementObject in mpioDiskCollection)
					{
						outStream.WriteLine("");
						outStream.WriteLine("Win32_DiskDrive:");
						// serialNumberFromPNPDeviceID returns null for ids without "MPIO", so
						// non-MPIO disks print "[null]" and their size and index are skipped.
						if (managementObject["PNPDeviceID"] == null)
						{
							outStream.WriteLine("No PNPDeviceID");
						}
						else 
						{
							string serNum = serialNumberFromPNPDeviceID(
								managementObject["PNPDeviceID"].ToString());
							if (serNum == null) 
							{
								outStream.WriteLine("Serial Number: [null]");
							}
							else
							{
								outStream.WriteLine("Serial Number...: " + serNum);
								outStream.WriteLine("Size............: " + managementObject["Size"]);
								outStream.WriteLine("Index...........: " + managementObject["Index"]);
							}
						}
					}
				}
			}
			outStream.Flush();
		}

		/// <summary>
		/// Maps the first MPIO_TIMERS_COUNTERS instance to and from MpioWmiTimers. The getter
		/// returns null when there is no instance or when any read or parse fails. The setter
		/// writes all five values in one Put, and only logs a failure.
		/// </summary>
		public MpioWmiTimers MpioTimers
		{

			get
			{
				try {
					//get ManagementObject MPIO_TIMER from MPIO namespace
					//get class MPIO_GET_DESCRIPTOR to get ManagementObject for MPIO namespace
					ObjectQuery mgmtQueryTimers = new ObjectQuery(@"select * from MPIO_TIMERS_COUNTERS");
					ManagementObjectSearcher mpioTimersSearcher = 
						new ManagementObjectSearcher(mgmtScopeWmi, mgmtQueryTimers);
					ManagementObjectCollection mpioTimersCollection = mpioTimersSearcher.Get();

					foreach(ManagementObject mpioTimersManagementObject in mpioTimersCollection)
					{

						MpioWmiTimers mpioTimers = new MpioWmiTimers();
						// Each value is turned into text and parsed as uint; a missing property or
						// non-numeric text throws and sends the getter to its catch, which returns
						// null.
						mpioTimers.retryInterval = uint.Parse(mpioTimersManagementObject["RetryInterval"].ToString());
						mpioTimers.retryCount = uint.Parse(mpioTimersManagementObject["RetryCount"].ToString());
						mpioTimers.pdoRemovePeriod = uint.Parse(mpioTimersManagementObject["PDORemovePeriod"].ToString());
						mpioTimers.pathVerifyPeriod = uint.Parse(mpioTimersManagementObject["PathVerificationPeriod"].ToString());
						// The flag counts as enabled only when its text is exactly "1"; any other
						// value reads as false.
						mpioTimers.pathVerifyEnabled = mpioTimersManagementObject["PathVerifyEnabled"].ToString().Equals("1");

					 	// Returns inside the loop, so only the first instance is read.
					 	return mpioTimers;
					}
	
					return null;
				}	
				catch (Exception e)
				{
					Console.WriteLine("Exceptiong getting MpioTimers: " + e.Message);
					return null;
				}
			}
			set
			{
				Console.WriteLine("Setting timer values");
				try
				{
				//get ManagementObject MPIO_TIMER from MPIO namespace
				//get class MPIO_GET_DESCRIPTOR to get ManagementObject for MPIO namespace
				ObjectQuery mgmtQueryTimers = new ObjectQuery(@"select * from MPIO_TIMERS_COUNTERS");
				ManagementObjectSearcher mpioTimersSearcher = 
					new ManagementObjectSearcher(mgmtScopeWmi, mgmtQueryTimers);
				ManagementObjectCollection mpioTimersCollection = mpioTimersSearcher.Get();

				foreach(ManagementObject mpioTimersManagementObject in mpioTimersCollection)
					{
					
						// The four periods are written as uint and the flag as the integer 1 or 0,
						// the same form the getter reads back.
						mpioTimersManagementObject["RetryInterval"] = value.retryInterval;
						mpioTimersManagementObject["RetryCount"] = value.retryCount;
						mpioTimersManagementObject["PDORemovePeriod"] = value.pdoRemovePeriod;
						mpioTimersManagementObject["PathVerificationPeriod"] = value.pathVerifyPeriod;
						mpioTimersManagementObject["PathVerifyEnabled"] = value.pathVerifyEnabled ? 1 : 0;

					// Put sends the changed properties to WMI; without it the assignments stay
					// local to this object. The break limits the write to the first instance.
					mpioTimersManagementObject.Put();
					break;
				}
				} 
			   catch (Exception e)
					{		
				   // The caller gets no signal that the write failed; reading MpioTimers again is
				   // the only way to see what was stored.
				   Console.WriteLine("Exceptiong setting MpioTimers: " + e.Message);
					}
			}

		}


		/// <summary>
		/// policyString must be one of the three display strings; any other key gives null from the
		/// Hashtable, and reading policyNumber then throws NullReferenceException.
		/// </summary>
		public uint GetPathSelectionPolicyValue(string policyString)
		{
			return
				((MpioWmiPathSelectionPolicyInformation)
					mPathSelectionPolicyValues[policyString]).policyNumber;
		}

		/// <summary>
		/// Reverse lookup by a linear scan of the three entries; an unknown number returns a fixed
		/// text instead of throwing, for example 999 gives "Invalid Path Selection Policy Value".
		/// </summary>
		public string GetPathSelectionPolicyString(uint policyValue)
		{
			foreach (DictionaryEntry kvp in mPathSelectionPolicyValues)
			{
				if (((MpioWmiPathSelectionPolicyInformation)kvp.Value).policyNumber == policyValue)
				{
					return (string)(kvp.Key);
				}
			}
		
			Console.WriteLine("No policy string associated with value {0}.", policyValue);
			return "Invalid Path Selection Policy Value";
		}

		/// <summary>
		/// Same precondition as GetPathSelectionPolicyValue: an unknown string throws instead of
		/// returning a default.
		/// </summary>
		public string GetPathSelectionPolicyDescription(string policyString)
		{
			return
				((MpioWmiPathSelectionPolicyInformation)
				mPathSelectionPolicyValues[policyString]).policyDescription;
		}

		
		/// <summary>
		/// Sends the SCSI address to the first methods-class instance whose DriverMinorVersion text
		/// matches, then rebuilds the drive table on the caller's thread. This raises
		/// LogicalDriveListChangedEvent there before returning. If no instance matches it throws,
		/// and errors from InvokeMethod are not caught.
		/// </summary>
		public void SetPreferredPath(uint portNumber, uint scsiPathId,
			uint targetId, uint lun, uint driverMinorVersion)
		{
			bool found = false;
			Console.WriteLine("Setting the preferred path: {0}:{1}:{2}:{3}", 
				portNumber, scsiPathId, targetId, lun);	

			ObjectQuery mgmtQueryMpioDiskInfo = new ObjectQuery(
				"select * from " 
				+ VersionInfo.VerSvpmMethods);
				
			ManagementObjectSearcher mpioDiskInfoSearcher = 
				new ManagementObjectSearcher(mgmtScopeWmi, mgmtQueryMpioDiskInfo);
			ManagementObjectCollection mpioDiskCollection = mpioDiskInfoSearcher.Get();

			foreach(ManagementObject managementObject in mpioDiskCollection)
			{

				Console.WriteLine(managementObject["InstanceName"].ToString());
				string driveMinorVersion = managementObject["DriverMinorVersion"].ToString();
				// The match is on text: a driverMinorVersion of 3 becomes "3" and must equal the
				// property's text exactly.
				if (driverMinorVersion.ToString().Equals(driveMinorVersion))
				{
					managementObject.InvokeMethod("SetPreferredPath", 
						new object[] { portNumber, scsiPathId, targetId, lun });	

					// Running updateStructure here publishes the changed path state at once
					// instead of at the next ten-second cycle.
					updateStructure();
					found = true;
					break;
				}
			}
	
			if (!found) 
			{
				throw new Exception("Unable to set preferred path.  No WMI method object found.");
			}
		}

		/// <summary>
		/// Fills the caller's object from the first config instance. mIsValid is the only result
		/// signal: false when the query fails, returns no instance, or a value has an unexpected
		/// type, and in those cases the other fields are left as they were.
		/// </summary>
		public void UpdateConfigInfo(MpioWmiConfigInfo config) 
		{

			ObjectQuery mgmtQueryConfigInfo = new ObjectQuery(
				"select * from " 
				+ VersionInfo.VerSvpmConfigInfo);

			try
			{
				ManagementObjectSearcher configSearcher = new
					ManagementObjectSearcher(mgmtScopeWmi, mgmtQueryConfigInfo);
				ManagementObjectCollection configCollection = configSearcher.Get();
				
				try 
				{
					// Reading Count forces the query to run; a failure here marks the result
					// invalid and returns quietly, without the message box shown by the outer
					// catch.
					configCollection.Count.ToString();
				}
				catch (System.Exception e)
				{
					config.mIsValid = false;
					return;
				}

				//There should only be one.
				if (configCollection.Count > 0)
				{
					// Only the first instance is read, even if the query returns more than one.
					ManagementObjectCollection.ManagementObjectEnumerator e = configCollection.GetEnumerator();
					e.MoveNext();
					ManagementObject managementObject = (ManagementObject)e.Current;
					// Direct casts need the exact boxed types (bool and uint); a property of any
					// other type throws InvalidCastException, which lands in the outer catch
					// below.
					config.mActive = (bool)managementObject["Active"];
					config.mPathSelectionPolicy = (uint)managementObject["PathSelectionPolicy"];
					config.mAutoBalanceEnabled = (bool)managementObject["AutoBalanceEnabled"];
					config.mInitialRebalanceInterval = (uint)managementObject["InitialRebalanceInterval"];
					config.mRebalanceInterval = (uint)managementObject["RebalanceInterval"];
					config.mIs32Bit = (bool)managementObject["Is32Bit"];
					config.mIsValid = true;
				}
				else 
				{
					config.mIsValid = false;
				}
			}
			catch (Exception)
			{
				//this will typically happen if .NET 1.1 SP1 was not installed before csgui was installed.
				//however, this just allows the CLSs to show up a little earlier, since there is a time
				//out after about 20 seconds that would hit anyway.
				config.mIsValid = false;

				// Shown modally on whichever thread called this method, blocking that thread until
				// the box is closed.
				MessageBox.Show("An error occurred while trying to obtain Auto Balance parameters.  If your system has .NET Framework 1.1 installed, please either install .NET Framework 1.1 Service Pack 1, or upgrade to .NET Framework 2.0.  These can be downloaded from Microsoft at http://msdn2.microsoft.com/en-us/netframework/default.aspx.");
			}
		}

		/// <summary>
		/// Invokes the WMI method once per distinct DriverMinorVersion among the methods-class
		/// instances. For example, instances with versions "2", "2" and "3" get two calls: on the
		/// first "2" and on the "3". No table rebuild follows, so the next cycle shows the change.
		/// </summary>
		public void SetAutoBalanceEnabled(bool enabled)
		{
			Console.WriteLine("Setting auto balance enabled to {0} " + enabled);
			ObjectQuery mgmtQueryMpioDiskInfo = new ObjectQuery(
				"select * from " 
				+ VersionInfo.VerSvpmMethods);
				
			ManagementObjectSearcher mpioDiskInfoSearcher = 
				new ManagementObjectSearcher(mgmtScopeWmi, mgmtQueryMpioDiskInfo);
			ManagementObjectCollection mpioDiskCollection = mpioDiskInfoSearcher.Get();

			ArrayList versions = new ArrayList();
			foreach(ManagementObject managementObject in mpioDiskCollection)
			{
				Console.WriteLine(managementObject["InstanceName"].ToString());
				string driveMinorVersion = managementObject["DriverMinorVersion"].ToString();
				if (!versions.Contains(driveMinorVersion))
				{
					versions.Add(driveMinorVersion);
					managementObject.InvokeMethod("SetAutoBalanceEnabled", 
						new object[] { enabled });
				}
			}
		}

		/// <summary>
		/// The loop leaves after the first invocation, so only the first instance returned is
		/// called, whatever the other instances' versions.
		/// </summary>
		public void SetInitialRebalanceInterval(uint initialRebalanceInterval)
		{
			Console.WriteLine("Setting initial rebalance interval to {0} " + initialRebalanceInterval);
			ObjectQuery mgmtQueryMpioDiskInfo = new ObjectQuery(
				"select * from " 
				+ VersionInfo.VerSvpmMethods);
				
			ManagementObjectSearcher mpioDiskInfoSearcher = 
				new ManagementObjectSearcher(mgmtScopeWmi, mgmtQueryMpioDiskInfo);
			ManagementObjectCollection mpioDiskCollection = mpioDiskInfoSearcher.Get();

			ArrayList versions = new ArrayList();
			foreach(ManagementObject managementObject in mpioDiskCollection)
			{
				Console.WriteLine(managementObject["InstanceName"].ToString());
				string driveMinorVersion = managementObject["DriverMinorVersion"].ToString();
				if (!versions.Contains(driveMinorVersion))
				{
					versions.Add(driveMinorVersion);
					managementObject.InvokeMethod("SetInitialRebalanceInterval", 
						new object[] { initialRebalanceInterval});
					break;
				}
			}
		}

		/// <summary>
		/// Like SetInitialRebalanceInterval: only the first instance is called, and no rebuild
		/// follows.
		/// </summary>
		public void SetRebalanceInterval(uint rebalanceInterval)
		{
			Console.WriteLine("Setting rebalance interval to {0} " + rebalanceInterval);
			ObjectQuery mgmtQueryMpioDiskInfo = new ObjectQuery(
				"select * from " 
				+ VersionInfo.VerSvpmMethods);
				
			ManagementObjectSearcher mpioDiskInfoSearcher = 
				new ManagementObjectSearcher(mgmtScopeWmi, mgmtQueryMpioDiskInfo);
			ManagementObjectCollection mpioDiskCollection = mpioDiskInfoSearcher.Get();

			ArrayList versions = new ArrayList();
			foreach(ManagementObject managementObject in mpioDiskCollection)
			{
				Console.WriteLine(managementObject["InstanceName"].ToString());
				string driveMinorVersion = managementObject["DriverMinorVersion"].ToString();
				if (!versions.Contains(driveMinorVersion))
				{
					versions.Add(driveMinorVersion);
					managementObject.InvokeMethod("SetRebalanceInterval", 
						new object[] { rebalanceInterval});
					break;
				}
			}
		}

		/// <summary>
		/// Works like SetPreferredPath, but matches driverMinorVersion exactly as given and passes
		/// the policy number then the serial number; the WMI method picks the drive from the
		/// serial. It rebuilds the table on the caller's thread and throws if no instance matches.
		/// </summary>
		public void SetPathSelectionPolicyForSingleLd(string serialNumber,
			uint newPathSelectionPolicy, string driverMinorVersion)
		{
			bool found = false;
			Console.WriteLine("Setting Path Selection Policy to {0} for LD " + serialNumber, newPathSelectionPolicy);	

			ObjectQuery mgmtQueryMpioDiskInfo = new ObjectQuery(
				"select * from " 
				+ VersionInfo.VerSvpmMethods);
				
			ManagementObjectSearcher mpioDiskInfoSearcher = 
				new ManagementObjectSearcher(mgmtScopeWmi, mgmtQueryMpioDiskInfo);
			ManagementObjectCollection mpioDiskCollection = mpioDiskInfoSearcher.Get();

			foreach(ManagementObject managementObject in mpioDiskCollection)
			{

				Console.WriteLine(managementObject["InstanceName"].ToString());
				string driveMinorVersion = managementObject["DriverMinorVersion"].ToString();
				if (driverMinorVersion.Equals(driveMinorVersion))
				{
					managementObject.InvokeMethod("SetPathSelectionPolicyForSingleLd", 
						new object[] { newPathSelectionPolicy, serialNumber });	
				
					updateStructure();
					found = true;
					break;
				}
			}

			if (!found)
			{
				throw new Exception("Unable to set path selection policy.  No WMI method object found.");
			}
		}


		#endregion

		#region Thread Spawners

		/// <summary>
		/// Returns at once; the connection checks and polling happen on mainThread. On a
		/// constructor failure ConnectionErrorEvent is raised synchronously here and no thread
		/// starts.
		/// </summary>
		public void Start()
		{
			Console.WriteLine("Start");
			stopAllThreads = false;
			if (errorDuringConnect)
			{
				ConnectionErrorEvent(this);
				return;
			}
			mainThread = new Thread(new ThreadStart(startThreadEntrance));
			mainThread.Start();
		}

		/// <summary>
		/// Does not wait for the threads. Interrupt wakes a sleeping thread with
		/// ThreadInterruptedException, the loops catch it, see stopAllThreads and return; threads
		/// not yet created are skipped by the null checks.
		/// </summary>
		public void Stop()
		{
			stopAllThreads = true;
			if (mainThread != null)
			{
				mainThread.Interrupt();
			}
			if (volumeThread != null)
			{
				volumeThread.Interrupt();
			}
			if (perfThread != null)
			{
				perfThread.Interrupt();
			}
		}
      
		/// <summary>
		/// The order matters: the connection test, then the MPIO test, then the folders before the
		/// driver version, which needs the system folder. Only after ConnectionEstablishedEvent are
		/// the two side threads started and the rebuild loop entered. A failed check raises one
		/// event and ends the thread.
		/// </summary>
		private void startThreadEntrance()
		{
			Console.WriteLine("Starting the thread.");
			if (testWmiConnection())
			{
				if (testMpioExistence())
				{
					getWindowsDirectory();
					getMpioVersionInfo();
					getDsmVersionInfo();

					try
					{
						// An interrupt during this pause is only logged; the sequence goes on and
						// the loop below checks stopAllThreads.
						Thread.Sleep(700);
					}
					catch (ThreadInterruptedException e)
					{
						Console.WriteLine("Inturrupted! Shutting down. - " + e.Message);
					}
					ConnectionEstablishedEvent(this);
					volumeThread = new Thread(new ThreadStart(startVolumeThreadEntrance));
					volumeThread.Start();
					perfThread = new Thread(new ThreadStart(startPerformanceThreadEntrance));
					perfThread.Start();

					// stopAllThreads is checked again after each rebuild, so a Stop during a slow
					// rebuild skips the ten-second sleep.
					while (!stopAllThreads)
					{
						updateStructure();
						if (stopAllThreads)
						{
							return;
						}	
						try
						{
							Thread.Sleep(UPDATE_TIME_ALLINFO);
						} 
						catch (ThreadInterruptedException e)
						{
							Console.WriteLine("Inturrupted! Shutting down. - " + e.Message);
						}
					}
				}
				else
				{
					// The host answered but has no MPIO timer instance; the thread ends without
					// starting the side threads.
					NoMpioEvent(this);
				}
			}
			else 
			{
				ConnectionErrorEvent(this);
			}
		}

		/// <summary>
		/// Reloads drive letters in a loop. retryTime is reset to 60 s on every pass, and lowered
		/// to 500 ms only after a failure. For example, failures 1 to 20 in a row each wait 500 ms,
		/// failure 21 waits 60 s, and a success resets numRetries to 0.
		/// </summary>
		private void startVolumeThreadEntrance()
		{
			int retryTime = UPDATE_TIME_VOLUMES;
			int numRetries = 0;
			Console.WriteLine("entering startVolumeThreadEntrance");

			while (!stopAllThreads)
			{
				retryTime = UPDATE_TIME_VOLUMES;
				try
				{
					updateVolumes();
					numRetries = 0;
				}
				catch (System.Exception e)
				{
					Console.WriteLine("updateVolumes threw exception.");
					// Any exception from updateVolumes is handled here, so one failed WMI call
					// never ends the thread.
					if (++numRetries <= NUM_FAST_RETRIES)
					{
						retryTime = UPDATE_TIME_FAST_RETRY;
					}
				}
				
				if (stopAllThreads)
				{
					return;
				}	
				try
				{
					Thread.Sleep(retryTime);
				}  
				catch (ThreadInterruptedException e)
				{
					Console.WriteLine("Inturrupted! Shutting down. - " + e.Message);
				}
			}
		}

		/// <summary>
		/// The new table is built outside the lock and only the reference swap is locked, so
		/// updateStructure sees either the old or the new table, never a half-filled one.
		/// </summary>
		private void updateVolumes()
		{
			Console.WriteLine("entering updateVolumes");
			Hashtable volumes = updateWin32LogicalDisk();
			lock(volumeLock)
			{
				mVolumeNames = volumes;
			}
		}

		/// <summary>
		/// Same retry scheme as the volume thread but with a two-second base period, so rates are
		/// recomputed about every 2 s.
		/// </summary>
		private void startPerformanceThreadEntrance()
		{
			int retryTime = UPDATE_TIME_PERF;
			int numRetries = 0;
			Console.WriteLine("entering startPerformanceThreadEntrance");

			while (!stopAllThreads)
			{
				retryTime = UPDATE_TIME_PERF;
				try
				{
					updatePerformance();
					numRetries = 0;
				}
				catch (System.Exception e)
				{
					Console.WriteLine("updatePerformance threw exception.");
					if (++numRetries <= NUM_FAST_RETRIES)
					{
						retryTime = UPDATE_TIME_FAST_RETRY;
					}
				}
				
				if (stopAllThreads)
				{
					return;
				}	
				try
				{
					Thread.Sleep(retryTime);
				}  
				catch (ThreadInterruptedException e)
				{
					Console.WriteLine("Inturrupted! Shutting down. - " + e.Message);
				}
			}
		}

		/// <summary>
		/// Turns the cumulative raw counters into per-second rates by subtracting the previous
		/// sample for the same disk index. A disk seen for the first time shows "0" for every rate.
		/// Each new sample replaces the cached one, and the cache is then attached to the currently
		/// published drives.
		/// </summary>
		private void updatePerformance() 
		{
			Console.WriteLine("entering updatePerformance");
			Hashtable newPerfInfo = updateWin32PerfRawDataPerfDiskPhysicalDisk();
			foreach (MpioWmiRawDiskPerformance perfData in newPerfInfo.Values)
			{
				MpioWmiRawDiskPerformance cachedPerfData = 
					(MpioWmiRawDiskPerformance)mPerfInfo[perfData.diskIndex];

				//First time, we don't have old data to compare to.
				if (cachedPerfData == null)
				{
					  perfData.diskMBytesPerSec = "0";
					  perfData.diskReadMBytesPerSec = "0";
					  perfData.diskWriteMBytesPerSec = "0";
					  perfData.diskTransfersPerSec = "0";
					  perfData.diskReadsPerSec = "0";
					  perfData.diskWritesPerSec = "0";
					  
				}
				else 
				{
					//see http://msdn2.microsoft.com/en-us/library/aa392380.aspx
					decimal sampleSeconds = 
						(Convert.ToDecimal(perfData.rawTimestampSys100NS) 
						- Convert.ToDecimal(cachedPerfData.rawTimestampSys100NS)) 
						/ 10000000m;

					//MBps = bytes * sec^-1 * 1 megabyte / 10^6 bytes
					decimal totalMBpsBase2 = 
						(Convert.ToDecimal(perfData.rawDiskBytesPerSec)- 
						Convert.ToDecimal(cachedPerfData.rawDiskBytesPerSec))/ 
						sampleSeconds / 1000000m; 

					//MBps = bytes * sec^-1 * 1 megabyte / 10^6 bytes
					decimal totalReadMBpsBase2 = 
						(Convert.ToDecimal(perfData.rawDiskReadBytesPerSec)-
						Convert.ToDecimal(cachedPerfData.rawDiskReadBytesPerSec))/
						sampleSeconds/ 1000000m;
						
						
					//MBps = bytes * sec^-1 * 1 megabyte / 10^6 bytes
					decimal totalWriteMBpsBase2 = 
						(Convert.ToDecimal(perfData.rawDiskWriteBytesPerSec)- 
						Convert.ToDecimal(cachedPerfData.rawDiskWriteBytesPerSec))/ 
						sampleSeconds/ 1000000m;

					//xfers * sec^-1 
					decimal totalXfers = 
						(Convert.ToDecimal(perfData.rawDiskTransfersPerSec) - 
						Convert.ToDecimal(cachedPerfData.rawDiskTransfersPerSec)) / 
						sampleSeconds;
						
					//xfers * sec^-1 
					decimal totalReads = 
						(Convert.ToDecimal(perfData.rawDiskReadsPerSec) - 
						Convert.ToDecimal(cachedPerfData.rawDiskReadsPerSec)) / 
						sampleSeconds;

					//xfers * sec^-1 
					decimal totalWrites = 
						(Convert.ToDecimal(perfData.rawDiskWritesPerSec) - 
						Convert.ToDecimal(cachedPerfData.rawDiskWritesPerSec)) / 
						sampleSeconds;
						
					perfData.diskMBytesPerSec = bytesSecFormatting(totalMBpsBase2);
					perfData.diskReadMBytesPerSec = bytesSecFormatting(totalReadMBpsBase2);
					perfData.diskWriteMBytesPerSec = bytesSecFormatting(totalWriteMBpsBase2);
					perfData.diskTransfersPerSec = xfersSecFormatting(totalXfers);
					perfData.diskReadsPerSec = xfersSecFormatting(totalReads);
					perfData.diskWritesPerSec = xfersSecFormatting(totalWrites);
				}
				// The stored sample keeps its raw values, so the next call subtracts from these.
				mPerfInfo[perfData.diskIndex] = perfData;
			}

			//Now merge the perfData with the cached logical drives.
			//Then update mLogicalDrives and send out update messages.
			lock (mLogicalDrives)
			{
				// Attaches the newest sample to each drive in the published table by disk index;
				// that table is the same Hashtable listeners received in
				// LogicalDriveListChangedEvent, so their drive objects change in place.
				foreach (MpioWmiLogicalDrive ld in mLogicalDrives.Values)
				{

					MpioWmiRawDiskPerformance perfData =
						(MpioWmiRawDiskPerformance)mPerfInfo[ld.diskIndex];
					if (perfData != null)
					{
						ld.perfInfo = perfData;
						// One event per drive that has performance data; drives whose disk index
						// has no sample get no event.
						LogicalDriveChangedEvent(this, ld);
					}
				}
			}
		}

		#endregion


		#region Helpers
		/// <summary>
		/// Enumerating the result is what contacts the host, so connection errors are raised inside
		/// the try. Any completed query counts as success, even one that returns no instances.
		/// </summary>
		private bool testWmiConnection()
		{
			Console.WriteLine("Trying to connect to " + mHostServer);
			ObjectQuery query = new ObjectQuery("select * from Win32_ComputerSystem");
			try
			{
				ManagementObjectSearcher searcher= new ManagementObjectSearcher(mgmtScopeCimv2, query);
				ManagementObjectCollection queryCollection = searcher.Get();
			
				foreach(ManagementObject m in queryCollection)
				{
					Console.WriteLine("test connection succeeded: " + m["Name"].ToString());
				}
				return true;
			}
			catch (Exception e)
			{
				Console.WriteLine("Error: Could not connect to server - " + e.ToString());
				return false;
			}

	
		}

		/// <summary>
		/// MPIO counts as present only when at least one MPIO_TIMERS_COUNTERS instance comes back;
		/// any exception from the query counts as absent.
		/// </summary>
		private bool testMpioExistence()
		{
			Console.WriteLine("Testing for MPIO on " + mHostServer);
			try
			{
				ObjectQuery testQuery = new ObjectQuery(@"select * from MPIO_TIMERS_COUNTERS");
				ManagementObjectSearcher testSearcher = new ManagementObjectSearcher(mgmtScopeWmi, testQuery);
				ManagementObjectCollection testCollection = testSearcher.Get();
				if (testCollection.Count > 0)
				{
					return true;
				}
				return false;
			}
			catch (Exception e)
			{
				Console.WriteLine("Error: Could not find mpio - " + e.ToString());
				return false;
			}
		}

		/// <summary>
		/// On failure the defaults stay; if several instances came back, the last one's folders
		/// would win.
		/// </summary>
		private void getWindowsDirectory()
		{
			try
			{
				ObjectQuery mgmtQueryMpioDiskInfo = new ObjectQuery(@"select * from Win32_OperatingSystem");
				ManagementObjectSearcher mpioDiskInfoSearcher = new 
					ManagementObjectSearcher(mgmtScopeCimv2, mgmtQueryMpioDiskInfo);
				ManagementObjectCollection mpioDiskCollection = mpioDiskInfoSearcher.Get();
				foreach(ManagementObject managementObject in mpioDiskCollection)
				{
					windowsDirectory = managementObject["WindowsDirectory"].ToString();
					windowsSystemDirectory = managementObject["SystemDirectory"].ToString();
				}
			}
			catch (Exception e)
			{
				Console.WriteLine("Error in get windows folders -- " + e.Message);
			}
		}

		private void getMpioVersionInfo()
		{
			try
			{
				// WQL string literals treat a backslash as an escape, so backslashes are doubled
				// and quotes escaped; C:\WINDOWS\System32\drivers\mpio.sys becomes
				// C:\\WINDOWS\\System32\\drivers\\mpio.sys in the query.
				string fileName = (windowsSystemDirectory + @"\drivers\mpio.sys").Replace(@"\", @"\\").Replace("'", @"\'");
				string query = @"select * from CIM_DataFile where Name = '" + fileName + "'";

				ObjectQuery mgmtQueryMpioDiskInfo = new ObjectQuery(query);
				ManagementObjectSearcher mpioDiskInfoSearcher = new 
					ManagementObjectSearcher(mgmtScopeCimv2, mgmtQueryMpioDiskInfo);
				ManagementObjectCollection mpioDiskCollection = mpioDiskInfoSearcher.Get();
				foreach(ManagementObject managementObject in mpioDiskCollection)
				{
					mpioVersion = managementObject["Version"].ToString();
					// Keeps the text before the first space, for example "1.2.3 (x)" gives
					// "1.2.3". With no space IndexOf returns -1, Substring throws, and the full
					// version string already stored stays.
					mpioVersion = mpioVersion.Substring(0, mpioVersion.IndexOf(" "));
				}
			}
			catch (Exception e)
			{
				Console.WriteLine("Error in get version -- " + e.Message);
			}
		}

		private void getDsmVersionInfo()
		{
			// Always sets "n/a"; no query is made.
			svdsmVersion = "n/a";
		}

		//This will blast out the old data.  It is necessary to re-evaluate everything.  You can't just
		//perform partial updates because it relies on MPIO_DISK_INFO to setup the hashtable's keys.
		//In future versions this can be optimized using better API.
		private void updateStructure()
		{
			// The LD info query must run first, because it creates the table's entries keyed by
			// serial number and the later steps only fill entries that already exist. Size and
			// disk index come from the previous table when possible, otherwise from
			// Win32_DiskDrive. Drives still missing data are dropped, volume letters and cached
			// performance are added, and the whole table is replaced and announced.
			Hashtable newLogicalDrives = new Hashtable();
			
			try
			{
				updateSvpmLdInfo(newLogicalDrives);
				// With no logical drives the empty table is published at once and the other, more
				// costly queries are skipped.
				if (newLogicalDrives.Count == 0)
				{
					lock (mLogicalDrives)
					{
						mLogicalDrives = newLogicalDrives;
						LogicalDriveListChangedEvent(this, mLogicalDrives);
					}
					return;
				}
				updateMpioDiskInfo(newLogicalDrives);
				updateMpioGetDescriptor(newLogicalDrives);
				// The cheap path works only when the serial numbers match the previous table. For
				// example, the same four drives reuse their size and index without a
				// Win32_DiskDrive query, while a fifth new drive forces the full query.
				if (!updateWithCachedWin32DiskDriveData(newLogicalDrives)) 
				{
					updateWin32DiskDrive(newLogicalDrives);
				}
				
				{
					// Only drives with paths, a disk index and a size are kept. updateSvpmLdInfo
					// always sets paths, so in practice a drive that no Win32_DiskDrive entry
					// matched is left out of the published list.
					Hashtable clean = new Hashtable();
					foreach (DictionaryEntry kvp in newLogicalDrives)
					{
						MpioWmiLogicalDrive ld = (MpioWmiLogicalDrive)(kvp.Value);
						if (ld.paths != null && ld.diskIndex != null
							&& ld.size != null)
						{
							clean.Add(kvp.Key, kvp.Value);
						}
					}
					newLogicalDrives = clean;
				}
			

				// Volume letters are joined through the disk index text. An index with no entry
				// shows "-", and "Loading.." shows until the volume thread has first completed.
				lock (volumeLock)
				{
					//If it's the first run through the just put "Loading.." in for volumes since the fetch can take
					//some time.  Otherwise the flash will be noticable.  Note that this means it is possible that
					//a drive can show '-' as it's volume letter and then magically jump up to a real value in 60
					//seconds if there is truely no volume on the drive.
					if (mVolumeNames != null)
					{
						foreach (MpioWmiLogicalDrive ld in newLogicalDrives.Values)
						{
							string volumes = (string)mVolumeNames[ld.diskIndex];
							if (volumes != null)
							{
								ld.volumeIds = volumes;
							}
							else
							{
								ld.volumeIds = "-";
							}
						}
					}
					else 
					{
						foreach (MpioWmiLogicalDrive ld in newLogicalDrives.Values)
						{
							ld.volumeIds = "Loading..";		
						}
					}
				}

				// Copies the newest performance sample onto each new drive so the rates do not
				// blank out between rebuilds; a drive with no sample yet gets an empty performance
				// object.
				lock (mLogicalDrives)
				{
					//move perf data over to new stuff to avoid flashing.
					foreach (MpioWmiLogicalDrive ld in newLogicalDrives.Values)
					{
						MpioWmiRawDiskPerformance perfData = 
							(MpioWmiRawDiskPerformance)mPerfInfo[ld.diskIndex];
						if (perfData != null)
						{
							ld.perfInfo = perfData;
						}
						else 
						{
							ld.perfInfo = new MpioWmiRawDiskPerformance();
						}
					}

					
					// The swap and the event happen inside the lock, so updatePerformance, which
					// locks the same table, does not walk it while it is replaced.
					mLogicalDrives = newLogicalDrives;
					LogicalDriveListChangedEvent(this, mLogicalDrives);
				}

			}
			catch (Exception e)
			{
				//If there is a problem updating, empty out old data
				//It's better to momentarily be blank than stale.
				Console.WriteLine("Error in update -- " + e.Message);

				// Any failure in the steps above publishes an empty table instead of leaving the
				// previous one.
				mLogicalDrives = new Hashtable();
				LogicalDriveListChangedEvent(this, mLogicalDrives);
			}
		}

		//Expects newLogicalDrives to be populated with a list of serial Numbers
		//This does a WMI call to find a correlation between serial numbers and
		//information in MPIO_DISK_INFO.
		private void updateMpioDiskInfo(Hashtable newLogicalDrives)
		{
			//use serial numbers to query and use serial numbers to store- don't update drive numbers here!
			ObjectQuery mgmtQueryMpioDiskInfo = new ObjectQuery(@"select * from MPIO_DISK_INFO");
			ManagementObjectSearcher mpioDiskInfoSearcher = new 
				ManagementObjectSearcher(mgmtScopeWmi, mgmtQueryMpioDiskInfo);
			ManagementObjectCollection mpioDiskCollection = mpioDiskInfoSearcher.Get();
			
			// Entries whose serial number is not already in the table are ignored, so this step
			// never adds drives; it only fills DsmName and Name.
			foreach(ManagementObject managementObject in mpioDiskCollection)
			{
				ManagementBaseObject [] driveArray = (ManagementBaseObject[])managementObject["DriveInfo"];
				if (null != driveArray)
				{
					for (int i = 0; i < driveArray.Length; ++i)
					{
						string serialNumber = driveArray[i]["SerialNumber"].ToString();
						MpioWmiLogicalDrive ldCached = 
							(MpioWmiLogicalDrive)newLogicalDrives[serialNumber];
						if (ldCached != null)
						{
							ldCached.DsmName = driveArray[i]["DsmName"].ToString();
							ldCached.Name = driveArray[i]["Name"].ToString();
							ldCached.SerialNumber = driveArray[i]["SerialNumber"].ToString();
						}
					}
				}
			}
		}


		/// <summary>
		/// Creates one drive object per LD info instance, keyed by the serial number taken from
		/// InstanceName. Hashtable.Add throws if two instances give the same serial, for example
		/// two that both come out as "Invalid Serial Number.". updateStructure then catches it and
		/// publishes an empty list. A missing property or non-numeric NumberPaths also throws.
		/// </summary>
		private void updateSvpmLdInfo(Hashtable newLogicalDrives)
		{
			ObjectQuery mgmtQueryMpioDiskInfo = new ObjectQuery(
				"select * from " 
				+ VersionInfo.VerSvpmLdInfo);
				
			ManagementObjectSearcher mpioDiskInfoSearcher = 
				new ManagementObjectSearcher(mgmtScopeWmi, mgmtQueryMpioDiskInfo);
			ManagementObjectCollection mpioDiskCollection = mpioDiskInfoSearcher.Get();
			
			foreach(ManagementObject managementObject in mpioDiskCollection)
			{
				string serialNumber = serialNumberFromInstanceName(managementObject["InstanceName"].ToString());
				MpioWmiLogicalDrive ld = new MpioWmiLogicalDrive();
				ld.SerialNumber = serialNumber;
				ld.ReservationsInUse = managementObject["ReservationsInUse"].ToString();
				ld.PathSelectionPolicy = managementObject["PathSelectionPolicy"].ToString();
				ld.DsmVersionMinor = managementObject["DsmVersionMinor"].ToString();
				// The numeric policy is replaced by its display name; any value other than the
				// three known numbers becomes "Unknown".
				if (ld.PathSelectionPolicy.Equals("257"))
				{
					ld.PathSelectionPolicy = "Failover";
				}		
				else if (ld.PathSelectionPolicy.Equals("258"))
				{
					ld.PathSelectionPolicy = "Failover/Failback";
				}		
				else if (ld.PathSelectionPolicy.Equals("513"))
				{
					ld.PathSelectionPolicy = "Round Robin";
				}		
				else 
				{
					ld.PathSelectionPolicy = "Unknown";
				}

				ld.companyName = managementObject["CompanyName"].ToString();
				// The array is sized from NumberPaths but filled from the Paths array, so any
				// slots past Paths.Length stay null.
				ld.paths = new MpioWmiPath[uint.Parse(managementObject["NumberPaths"].ToString())];
				
				ManagementBaseObject [] pathArray = (ManagementBaseObject[])managementObject["Paths"];
				for (int i = 0; i < pathArray.Length; ++i)
				{
					ld.paths[i] = new MpioWmiPath();
					ld.paths[i].PreferredPath = pathArray[i]["PreferredPath"].ToString();
					ld.paths[i].ActivePath = pathArray[i]["ActivePath"].ToString();
					ld.paths[i].ControllerNumber = pathArray[i]["ControllerNumber"].ToString();
					ld.paths[i].ControllerLocation = pathArray[i]["ControllerLocation"].ToString();
					ld.paths[i].ControllerPort = pathArray[i]["ControllerPort"].ToString();
					ld.paths[i].PortLocation = pathArray[i]["PortLocation"].ToString();
					ld.paths[i].PathIdentifier = pathArray[i]["PathIdentifier"].ToString();
					ld.paths[i].PathHealth = pathArray[i]["PathHealth"].ToString();
					// The WMI Port, Bus, Target and Lun values are stored as text in the Scsi
					// fields, in the same order SetPreferredPath takes them.
					ld.paths[i].ScsiPortNumber = pathArray[i]["Port"].ToString();
					ld.paths[i].ScsiPathId = pathArray[i]["Bus"].ToString();
					ld.paths[i].ScsiTargetId = pathArray[i]["Target"].ToString();
					ld.paths[i].ScsiLun = pathArray[i]["Lun"].ToString();

					// A controller number or port of 255 is shown as "?".
					if (ld.paths[i].ControllerNumber.Equals("255"))
					{
						ld.paths[i].ControllerNumber = "?";
					}
					if (ld.paths[i].ControllerPort.Equals("255"))
					{
						ld.paths[i].ControllerPort = "?";
					}
				}

				newLogicalDrives.Add(ld.SerialNumber, ld);
			}
		}

		/// <summary>
		/// Copies DeviceName and InstanceName onto the drive whose serial number, taken from this
		/// class's InstanceName, is already in the table; descriptors with no matching drive are
		/// only logged.
		/// </summary>
		private void updateMpioGetDescriptor(Hashtable newLogicalDrives)
		{
			//get class MPIO_GET_DESCRIPTOR to get ManagementObject for MPIO namespace
			ObjectQuery mgmtQueryMpioDiskInfo = new ObjectQuery(@"select * from MPIO_GET_DESCRIPTOR");
			ManagementObjectSearcher mpioDiskInfoSearcher = new ManagementObjectSearcher(mgmtScopeWmi, mgmtQueryMpioDiskInfo);
			ManagementObjectCollection mpioDiskCollection = mpioDiskInfoSearcher.Get();

			foreach(ManagementObject managementObject in mpioDiskCollection)
			{
				uint numberPdos = uint.Parse(managementObject["NumberPdos"].ToString());
				string serialNumber = serialNumberFromInstanceName(managementObject["InstanceName"].ToString());
				MpioWmiLogicalDrive curLD = (MpioWmiLogicalDrive)newLogicalDrives[serialNumber];
				if (curLD != null && curLD.paths != null)
				{
					curLD.DeviceName = managementObject["DeviceName"].ToString();
					curLD.InstanceName = managementObject["InstanceName"].ToString();
				}
				else 
				{
					Console.WriteLine("No current logical drive!");	
				}
			}
		}

		/// <summary>
		/// Returns true only when the new and previous tables have the same count and every new
		/// serial number is in the previous one. Drives checked before a miss keep the copied
		/// values, but on false updateWin32DiskDrive overwrites the values of every drive it
		/// matches.
		/// </summary>
		private bool updateWithCachedWin32DiskDriveData(Hashtable newLogicalDrives) 
		{
			//Syncing Issue:  The plugin has updated it's ideas of LogicalDrives, but since
			//Win32_DiskDrive outputs very expensive, we are going to see if we have that data
			//cached before doing a new expensive Win32_DiskDrive call.
			if (newLogicalDrives.Count != mLogicalDrives.Count) 
			{
				return false;
			}
			foreach (MpioWmiLogicalDrive ld in newLogicalDrives.Values)
			{
				string serialNumber = ld.SerialNumber;
				MpioWmiLogicalDrive cachedLd = 
					(MpioWmiLogicalDrive)mLogicalDrives[serialNumber];
				if (cachedLd != null) 
				{
					ld.size = cachedLd.size;
					ld.diskIndex = cachedLd.diskIndex;
					// Cleared here; updateStructure fills volumeIds afterwards from the volume
					// cache.
					ld.volumeIds = "";
				}
				else 
				{
					//don't have cached value expire, do expensive computation
					return false;

				}
			}
			return true;
		}
		/// <summary>
		/// Fills size and disk index by matching each Win32_DiskDrive to a drive through the serial
		/// number taken from its PNPDeviceID. Disks without a PNPDeviceID, or whose id lacks
		/// "MPIO", are skipped.
		/// </summary>
		private void updateWin32DiskDrive(Hashtable newLogicalDrives)
		{

			ObjectQuery mgmtQueryMpioDiskInfo = new ObjectQuery(@"select * from Win32_DiskDrive");
			ManagementObjectSearcher mpioDiskInfoSearcher = new 
				ManagementObjectSearcher(mgmtScopeCimv2, mgmtQueryMpioDiskInfo);
			ManagementObjectCollection mpioDiskCollection = mpioDiskInfoSearcher.Get();
			
			foreach (ManagementObject managementObject in mpioDiskCollection)
			{
				if (managementObject["PNPDeviceID"] != null) 
				{
					string serialNumber = serialNumberFromPNPDeviceID(managementObject["PNPDeviceID"].ToString());
					if (serialNumber != null)	//It was an MPIO disk, else will be null (also non-MPIO disks have PNPDeviceIDs)
					{

						MpioWmiLogicalDrive curLD = (MpioWmiLogicalDrive)newLogicalDrives[serialNumber];
						if (curLD != null) 
						{
							curLD.size = managementObject["Size"].ToString();
							// Index is stored as text and is the key that updateStructure and
							// updatePerformance use to join volume letters and performance
							// samples.
							curLD.diskIndex = managementObject["Index"].ToString();
							curLD.volumeIds = "";
						}
						else 
						{
							Console.WriteLine("No current logical drive!");	
						}
					}
				}
			}

		}

		//associate diskIndex --> drive letters (list in one string)
		private Hashtable updateWin32LogicalDisk()
		{
			// Builds disk index to drive-letter text by following each logical disk to its
			// partitions and appending the disk's DeviceID under each partition's DiskIndex. For
			// example, C: and D: both on disk 1 give "1" mapped to "C: D:".
			Hashtable dIndexToVolumes = new Hashtable();

			ObjectQuery mgmtQueryMpioDiskInfo = new ObjectQuery(@"select * from Win32_LogicalDisk");
			ManagementObjectSearcher mpioDiskInfoSearcher = new 
				ManagementObjectSearcher(mgmtScopeCimv2, mgmtQueryMpioDiskInfo);
			ManagementObjectCollection logicalDriveCollection = mpioDiskInfoSearcher.Get();
			
			foreach (ManagementObject ld in logicalDriveCollection)
			{
				string deviceName = ld["DeviceID"].ToString();
				// GetRelated runs one more WMI query for each logical disk, so the cost grows with
				// the number of drive letters.
				ManagementObjectCollection partitionCollection = ld.GetRelated("Win32_DiskPartition");
				
				foreach (ManagementObject partition in partitionCollection)
				{
					string diskIndex = partition["DiskIndex"].ToString();
					string allVolumesForThisDiskIndex = (string)dIndexToVolumes[diskIndex];
					if (allVolumesForThisDiskIndex != null) 
					{
						allVolumesForThisDiskIndex = allVolumesForThisDiskIndex + " " + deviceName;
					}
					else 
					{
						allVolumesForThisDiskIndex = deviceName;
					}
					dIndexToVolumes[diskIndex] = allVolumesForThisDiskIndex;
				}
			}
			return dIndexToVolumes;
		}

		/// <summary>
		/// Reads raw disk counters into a table keyed by disk index text. Instances whose Name
		/// gives no index, or cannot be parsed, are skipped, while a counter that fails to parse
		/// throws out of the method and counts as a failed poll.
		/// </summary>
		private Hashtable updateWin32PerfRawDataPerfDiskPhysicalDisk()
		{
			Hashtable indexToPerformanceInfo = new Hashtable();

			ObjectQuery mgmtQueryMpioDiskInfo = new ObjectQuery(@"select * from Win32_PerfRawData_PerfDisk_PhysicalDisk");
			ManagementObjectSearcher mpioDiskInfoSearcher = new 
				ManagementObjectSearcher(mgmtScopeCimv2, mgmtQueryMpioDiskInfo);
			ManagementObjectCollection performanceInfoCollection = mpioDiskInfoSearcher.Get();
			
			foreach (ManagementObject performanceData in performanceInfoCollection)
			{
				string diskName;
				string diskIndex;
				try
				{
					diskName = performanceData["Name"].ToString();
					diskIndex = diskIndexFromPerformanceName(diskName);
				}
				catch (System.Exception e)
				{
					continue;
				}
				// An empty index comes from an empty name or one starting with '_', so aggregate
				// instances such as "_Total" are not stored.
				if (!diskIndex.Equals(""))
				{
					string DiskBytesPersec = performanceData["DiskBytesPersec"].ToString();
					string DiskReadBytesPersec = performanceData["DiskReadBytesPersec"].ToString();
					string DiskWriteBytesPersec = performanceData["DiskWriteBytesPersec"].ToString();
					string DiskTransfersPersec = performanceData["DiskTransfersPersec"].ToString();
					string DiskReadsPersec = performanceData["DiskReadsPersec"].ToString();
					string DiskWritesPersec = performanceData["DiskWritesPersec"].ToString();
					string Timestamp_Sys100NS = performanceData["Timestamp_Sys100NS"].ToString();

					MpioWmiRawDiskPerformance perf = new MpioWmiRawDiskPerformance();
					// Byte counters are parsed as ulong and operation counters as uint; text that
					// does not fit throws.
					perf.rawDiskBytesPerSec = ulong.Parse(DiskBytesPersec);
					perf.rawDiskReadBytesPerSec = ulong.Parse(DiskReadBytesPersec);
					perf.rawDiskWriteBytesPerSec = ulong.Parse(DiskWriteBytesPersec);
					perf.rawDiskTransfersPerSec = uint.Parse(DiskTransfersPersec);
					perf.rawDiskReadsPerSec = uint.Parse(DiskReadsPersec);
					perf.rawDiskWritesPerSec = uint.Parse(DiskWritesPersec);
					perf.rawTimestampSys100NS = ulong.Parse(Timestamp_Sys100NS);
					perf.diskIndex = diskIndex;

					indexToPerformanceInfo[diskIndex] = perf;
				}
			}
			return indexToPerformanceInfo;
		}

		/// <summary>
		/// Takes the text between the last '&amp;' and the last '_' in the instance name and
		/// rebuilds a serial number from it two characters at a time. If the '_' comes before the
		/// '&amp;', the Substring length is negative and the fixed invalid text is returned instead
		/// of throwing.
		/// </summary>
		private static string serialNumberFromInstanceName(string instanceName)
		{
			try
			{
				char[] bigHex = new char[]{'J', 'a','b', 'c', 'd', 'e', 'f'};
				char[] littleHex = new char[]{'j', 'A', 'B', 'C', 'D', 'E', 'F'};

				//get substring
				int endIndex = instanceName.LastIndexOf('&');
				int startIndex = instanceName.LastIndexOf('_');
				string middle = instanceName.Substring(endIndex + 1, startIndex - endIndex -1);

				char[] middleArray = middle.ToCharArray();
				StringBuilder serialNumber = new StringBuilder();
				// Reads pairs; a first character of '3' copies the second, '4' and '6' use the
				// second as an index into a seven-entry table, and any other first character drops
				// the pair. An odd last character is ignored. For example, the middle "3132" gives
				// "12".
				for (int i = 0; i < middleArray.Length - 1; i += 2)
				{
					if (middleArray[i] == '3')
					{
						serialNumber.Append(middleArray[i+1]);
					}
					else if (middleArray[i] == '4')
					{
						// The second character minus '0' is the table index, so only '0' to
						// '6' are in range. Any other character throws and the whole serial number
						// becomes the invalid text.
						serialNumber.Append(littleHex[middleArray[i+1] - '0']);
					}
					else if (middleArray[i] == '6')
					{
						serialNumber.Append(bigHex[middleArray[i+1] - '0']);
					}
				}
				return serialNumber.ToString();
			} 
			catch (Exception e)
			{
				return "Invalid Serial Number.";
			}
		}

		/// <summary>
		/// Works like serialNumberFromInstanceName, but the encoded text runs from after the last
		/// '&amp;' to the end of the id. It returns null for ids without "MPIO", which callers use
		/// to skip non-MPIO disks. A parse failure returns a fixed text instead of null, and that
		/// text is then looked up like any serial number.
		/// </summary>
		private static string serialNumberFromPNPDeviceID(string devId)
		{
			try
			{
				//If it's not an MPIO device, just get out of here.
				if (devId.IndexOf("MPIO") == -1)
				{
					return null;
				}	

				char[] bigHex = new char[]{'J', 'a','b', 'c', 'd', 'e', 'f'};
				char[] littleHex = new char[]{'j', 'A', 'B', 'C', 'D', 'E', 'F'};

				//get substring
				int startIndex = devId.LastIndexOf('&');
				// With no '&' LastIndexOf gives -1, so the whole id is used as the encoded text.
				string middle = devId.Substring(startIndex+1);

				char[] middleArray = middle.ToCharArray();
				StringBuilder serialNumber = new StringBuilder();
				int i;
				for (i = 0; i < middleArray.Length - 1; i += 2)
				{
					if (middleArray[i] == '3')
					{
						serialNumber.Append(middleArray[i+1]);
					}
					else if (middleArray[i] == '4')
					{
						serialNumber.Append(littleHex[middleArray[i+1] - '0']);
					}
					else if (middleArray[i] == '6')
					{
						serialNumber.Append(bigHex[middleArray[i+1] - '0']);
					}
				}

				return serialNumber.ToString();
			} 
			catch (Exception e)
			{
				return "Invalid Serial Number from PNP Device Id.";
			}
		}

		/// <summary>
		/// Takes the leading number of a performance instance name: "12 C:" gives "12", "8" gives
		/// "8", and "" or "_Total" give "". int.Parse rewrites the text, so "007" gives "7" to
		/// match Win32_DiskDrive indexes; a non-numeric start throws, which the caller catches to
		/// skip that instance.
		/// </summary>
		private static string diskIndexFromPerformanceName(string perfName)
		{
			if (perfName.Length == 0) 
			{
				return "";
			}
			if (perfName[0] == '_')
			{
				return "";
			}
			int spaceIndex = perfName.IndexOf(" ");
			if (spaceIndex == -1) 
			{
				//if all we have is something like "8" then we are done
				return int.Parse(perfName).ToString();
			}
			else 
			{
				//if we have something like "12 C:" we have to skip some characters.
				return int.Parse(perfName.Substring(0,spaceIndex)).ToString();
			}
		}

		/// <summary>
		/// Turns MB/s into display text. 0 gives "0", anything below 0.1 gives "0.1" so small but
		/// nonzero traffic stays visible, below 10 shows one decimal (3.456 gives "3.5"), and
		/// larger values are whole numbers (42.7 gives "43"). Negative values, from a counter
		/// reset, fall into the "0.1" branch.
		/// </summary>
		private static string bytesSecFormatting(decimal bytesSec) 
		{
			string ret;
			if (bytesSec == 0m) 
			{
				ret = "0";
			}
			else if (bytesSec < 0.1m) 
			{
				ret = "0.1";
			}
			else if (bytesSec < 10m) 
			{
				ret = bytesSec.ToString("F1");
			}
			else 
			{
				ret = bytesSec.ToString("F0");
			}
			return ret;
		}

		/// <summary>
		/// Any rate below 1, including a negative one from a counter reset, shows "0"; larger rates
		/// are rounded to whole numbers, for example 149.6 gives "150".
		/// </summary>
		private static string xfersSecFormatting(decimal xfersSec) 
		{
			string ret;
			if (xfersSec < 1m) 
			{
				ret = "0";
			}
			else 
			{
				ret = xfersSec.ToString("F0");
			}
			return ret;
		}
		#endregion

	}
}
