using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the scene's teleport destinations, in the order the 3D tour visits them.
/// </summary>
public class TeleportManager : MonoBehaviour
{
    public static TeleportManager Instance { get; private set; }

    public List<TeleportDestination> destinations;

    private void Awake()
    {
        Instance = this;
    }

    public void SetRaycastMode(bool cardboard)
    {
        foreach (var destination in destinations)
        {
            destination.SetRaycastMode(cardboard);
        }
    }
}
