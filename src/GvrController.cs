/*
 * Declares integer-backed enums for controller connection state, controller API status and battery
 * level, each using -1 for Error.
 */
using UnityEngine;

public enum GvrConnectionState : int
{
	Error = -1,
	Disconnected = 0,
	Scanning = 1,
	Connecting = 2,
	Connected = 3,
}

public enum GvrControllerApiStatus : int
{
	Error = -1,
	Ok = 0,
	Unsupported = 1,
	NotAuthorized = 2,
	Unavailable = 3,
	ApiServiceObsolete = 4,
	ApiClientObsolete = 5,
	ApiMalfunction = 6,
}

public enum GvrControllerBatteryLevel : int
{
	Error = -1,
	Unknown = 0,
	CriticalLow = 1,
	Low = 2,
	Medium = 3,
	AlmostFull = 4,
	Full = 5,
}
