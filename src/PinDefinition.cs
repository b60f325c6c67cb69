/*
 * Describes one map pin: its id, the number of its target scene and a position that MapDefinition
 * has normalized.
 */
using UnityEngine;

public class PinDefinition  {
	public string id;
	public int targetScene;
	public Vector2 position;

	public PinDefinition() {

	}

}
