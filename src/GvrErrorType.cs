/*
 * Declares integer error codes, with None as zero and every other code nonzero.
 */
using UnityEngine;

public enum GvrErrorType : int
{
	None = 0,
	ControllerCreateFailed = 2,
	NoFrameAavilable = 3,
	NoEventAvailable = 1000000,
	NoPropertyAvailable = 1000001,
}
