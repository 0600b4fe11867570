/*
 * Plain data holders for multipath I/O information read through WMI: per-path details, logical
 * drives that own an array of those paths and an optional performance record, global
 * configuration, timer settings and policy number/description pairs. Logical drives can be sorted
 * by disk index.
 */
using System;
using System.Management;
using System.Windows.Forms;

namespace csgui
	{
	// these guys are straight wrappers around the Wmi raw data structures:
	public class MpioWmiPath
		{
		/// <summary>
		/// Only these two fields start as empty strings; every other string field here stays null
		/// until it is filled in.
		/// </summary>
		public string ControllerNumber = "";
		public string ControllerPort = "";
		public string PreferredPath;
		public string ActivePath;
		public string PathIdentifier;
		public string PathHealth;
		public string ControllerLocation;
		public string PortLocation;
		public string ScsiPortNumber;
		public string ScsiPathId;
		public string ScsiTargetId;
		public string ScsiLun;
		}

	// note that this is a bit more complicated than a simple wrapper
	public class MpioWmiLogicalDrive : IComparable
		{
		public string SerialNumber;
		public string DsmName;
		public string Name;
		public string DeviceName;
		public string InstanceName;
		public string ReservationsInUse;
		public string PathSelectionPolicy;
		public string DsmVersionMinor;
		public string diskIndex;
		public string size;
		public string volumeIds;
		public string companyName;
		/// <summary>
		/// Both disk indexes are parsed as UInt32 so drives sort by number, not by text: "9" sorts
		/// before "10", which a string comparison would reverse. A null or non-numeric diskIndex
		/// makes UInt32.Parse throw, and an argument of any other type fails the cast.
		/// </summary>
		public int CompareTo(Object obj)
			{
			MpioWmiLogicalDrive other = (MpioWmiLogicalDrive)obj;
			return(UInt32.Parse(this.diskIndex).CompareTo(UInt32.Parse(other.diskIndex)));
			}

		public MpioWmiPath[] paths;
		
		// the following field should remain null until the first time it is specifically requested
		public MpioWmiRawDiskPerformance perfInfo;

		}

	// class to hold all interesting config info
	// Active, PathSelectionPolicy, AutoBalanceEnabled, InitialRebalanceInterval, RebalanceInterval, is32bit.
	public class MpioWmiConfigInfo
		{
		public bool mActive;
		public UInt32 mPathSelectionPolicy;
		public bool mAutoBalanceEnabled;
		public UInt32 mInitialRebalanceInterval;
		public UInt32 mRebalanceInterval;
		public bool mIsValid;
		public bool mIs32Bit;
		}

	public class MpioWmiRawDiskPerformance
		{
		/// <summary>
		/// Display strings start at "0" so a drive with no sample yet shows zero rates, while the
		/// raw counters and timestamp keep their default of zero.
		/// </summary>
		public MpioWmiRawDiskPerformance()
			{
			diskMBytesPerSec = "0";
			diskReadMBytesPerSec = "0";
			diskWriteMBytesPerSec = "0";
			diskTransfersPerSec = "0";
			diskReadsPerSec = "0";
			diskWritesPerSec = "0";
			diskIndex = "";
			}

		public UInt64 rawDiskBytesPerSec;
		public UInt64 rawDiskReadBytesPerSec;
		public UInt64 rawDiskWriteBytesPerSec;
		public UInt32 rawDiskTransfersPerSec;
		public UInt32 rawDiskReadsPerSec;
		public UInt32 rawDiskWritesPerSec;
		public UInt64 rawTimestampSys100NS;
		public string diskMBytesPerSec;
		public string diskReadMBytesPerSec;
		public string diskWriteMBytesPerSec;
		public string diskTransfersPerSec;
		public string diskReadsPerSec;
		public string diskWritesPerSec;
		public string diskIndex;
		}

	public class MpioWmiTimers
		{
		public UInt32 retryInterval;
		public UInt32 retryCount;
		public bool pathVerifyEnabled;
		public UInt32 pathVerifyPeriod;
		public UInt32 pdoRemovePeriod;
		}


	public class MpioWmiPathSelectionPolicyInformation
		{
		public UInt32 policyNumber;
		public string policyDescription;
		}
	}
