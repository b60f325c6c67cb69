/*
 * Declares integer keyboard error codes, with UNKNOWN as zero.
 */
using UnityEngine;

public enum GvrKeyboardError : int
{
	UNKNOWN = 0,
	SERVICE_NOT_CONNECTED = 1,
	NO_LOCALES_FOUND = 2,
	SDK_LOAD_FAILED = 3,
}
