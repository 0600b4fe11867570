using System.Collections;



namespace csgui
{
	/// <summary>
	/// Summary description for Delegates.
	/// </summary>
	public delegate void ConnectionEstablished(MpioWmiInterface mpioInterface);
	/// <summary>
	/// Raised with the interface that made the connection, for the case where that connection found
	/// no MPIO.
	/// </summary>
	public delegate void ConnectionNoMpio(MpioWmiInterface mpioInterface);
	public delegate void ConnectionError(MpioWmiInterface mpioInterface);


	/// <summary>
	/// Carries the one drive that changed, together with the interface that reported it.
	/// </summary>
	public delegate void LogicalDriveChanged(MpioWmiInterface mpioInterface, MpioWmiLogicalDrive ld);

	/// <summary>
	/// Carries the whole table of drives, keyed by serial number, and not a single change.
	/// </summary>
	public delegate void LogicalDriveListChanged(MpioWmiInterface mpioInterface, Hashtable logicalDrives);

}
