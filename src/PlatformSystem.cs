using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Editor helper that builds platform objects on the waypoints of its child WaypointSystem and
/// removes them again.
/// </summary>
[SelectionBase]
public class PlatformSystem : MonoBehaviour
{
    private List<Transform> _waypoints = new List<Transform>();
    public uint numberOfPlatforms = 4;
    public uint distanceBetweenPlatforms = 2;
    public Sprite sprite;

    public void RemovePlatforms()
    {
        List<GameObject> children = new List<GameObject>();
        foreach (Transform child in transform)
        {
            // Removes every direct child whose name contains "Platform", not only generated ones.
            // Collected first because destroying children while enumerating the transform would
            // skip some.
            if (child.name.Contains("Platform")) children.Add(child.gameObject);
        }
        
        foreach (GameObject child in children)
        {
            DestroyImmediate(child);
        }
    }
    
    public void CreatePlatforms()
    {
        // Get the WaypointSystem component from the child objects
        WaypointSystem waypointSystem = GetComponentsInChildren<WaypointSystem>()[0];
        _waypoints = waypointSystem.GetWaypoints();
        if (numberOfPlatforms > _waypoints.Count)
        {
            Debug.LogError("Number of platforms is greater than number of waypoints");
            return;
        }
        // The last platform stands on waypoint (n - 1) * (distance + 1): with 4 platforms and
        // spacing 2 that is waypoint 9, so it needs at least 10 waypoints.
        if ((numberOfPlatforms - 1) * (distanceBetweenPlatforms + 1) > _waypoints.Count - 1)
        {
            Debug.LogError("Total distance between platforms is greater than number of waypoints");
            return;
        }
        
        
        int index = 0;
        for (int i = 0; i < _waypoints.Count; i++)
        {
            // One platform every distance+1 waypoints: spacing 2 puts them on waypoints 0, 3, 6,
            // 9.
            if (i % (distanceBetweenPlatforms + 1) == 0)
            {
                CreatePlatform(_waypoints[i].position, index).transform.SetParent(transform);
                index++;
                if (index == numberOfPlatforms) break;
            }
        }
    }
    
    private GameObject CreatePlatform(Vector3 position, int index)
    {
        // The name keeps the "Platform" text that RemovePlatforms looks for.
        GameObject GO = new GameObject("Platform " + index)
        {
            transform =
            {
                position = new Vector3(position.x, position.y, position.z)
            },
            layer = LayerMask.NameToLayer("Ground")
        };
        
        // Add Sprite Renderer
        GO.AddComponent<SpriteRenderer>();
        SpriteRenderer spriteRenderer = GO.GetComponent<SpriteRenderer>();
        spriteRenderer.sprite = sprite;
        spriteRenderer.sortingLayerName = "Platforms";
        // Set trigger to true so we create the platform but won't collide with it. If it's not set to true, it will collide with the platform and be placed on top of it
        // First Collider
        GO.AddComponent<BoxCollider2D>();
        // Solid collider matching the sprite; the trigger collider below only detects riders.
        GO.GetComponent<BoxCollider2D>().size = spriteRenderer.sprite.bounds.size;
        
        // Second Collider
        GO.AddComponent<BoxCollider2D>();
        BoxCollider2D secondCollider2D = GO.GetComponents<BoxCollider2D>()[1];
        secondCollider2D.isTrigger = true;
        secondCollider2D.size = new Vector2(spriteRenderer.sprite.bounds.size.x, 0.1f);
        // A 0.1-high strip centred half the sprite height plus 0.055 up, so it sits just above the
        // solid top and catches objects standing on it.
        secondCollider2D.offset = new Vector3(0, spriteRenderer.sprite.bounds.size.y / 2 + 0.055f); // Second collider on top of the first one
        
        GO.AddComponent<PlatformController>();
        // The waypoint it was placed on: platform index times the spacing step.
        GO.GetComponent<PlatformController>().SnapPositionToWaypoint((int)(index * (distanceBetweenPlatforms + 1)));

        return GO;
    }
    
}
