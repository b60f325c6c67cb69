/*
 * Declares integer event kinds, with Invalid fixed at -1.
 */
using UnityEngine;

public enum GvrEventType : int
{
	Invalid = -1,
	Recenter = 1,
	SafetyRegionExit = 2,
	SafetyRegionEnter = 3,
}
