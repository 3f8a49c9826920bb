/*
 * Builds and edits waypoints kept as child objects. DrawLine and DrawCircle destroy the existing
 * children and create numberOfWaypoints new ones around the parent's position, or this object's
 * position if there is no parent. Rotate turns every child about the world origin, and
 * GetWaypoints returns child transforms in hierarchy order. _waypoints is a cache rebuilt from the
 * children before each use, and gizmos join consecutive children.
 */
using System.Collections.Generic;
using UnityEngine;

[SelectionBase]
public class WaypointSystem : MonoBehaviour
{
    public uint numberOfWaypoints = 5;
    public uint distanceBetweenWaypoints = 2;
    public float rotation;
    public bool drawGizmos = true;

    private List<GameObject> _waypoints = new List<GameObject>();

    private void UpdateWaypoints()
    {
        // Every direct child counts as a waypoint, including ones added or removed elsewhere.
        _waypoints.Clear();
        foreach (Transform waypoint in transform)
        {
            _waypoints.Add(waypoint.gameObject);
        }
    }

    public List<Transform> GetWaypoints()
    {
        UpdateWaypoints();
        
        var waypoints = new List<Transform>();

        foreach(var waypoint in _waypoints)
        {
            waypoints.Add(waypoint.transform);
        }

        return waypoints;
    }

    private void ClearWaypoints()
    {
        // Clear all waypoints
        UpdateWaypoints();
        foreach (var waypoint in _waypoints)
        {
            // Iterates the cached list rather than the transform, so destroying children does not
            // disturb the loop.
            DestroyImmediate(waypoint);
        }
    }

    public void DrawLine()
    {
        Vector3 startPosition;

        if(transform.parent == null) startPosition = transform.position;
        else startPosition = transform.parent.position;

        ClearWaypoints();

        for (int i = 0; i < numberOfWaypoints; i++)
        {
            GameObject waypoint = new GameObject("Waypoint " + i);
            waypoint.transform.SetParent(transform);
            // Waypoints are spaced along world x only. For example, start (4, 1) with spacing 2
            // gives x = 4, 6, 8, 10, 12 at y 1, with z forced to 0.
            waypoint.transform.position = new Vector3(i * distanceBetweenWaypoints + startPosition.x, startPosition.y, 0);
        }
    }

    public void DrawCircle()
    {
        Vector3 startPosition;

        if(transform.parent == null) startPosition = transform.position;
        else startPosition = transform.parent.position;

        ClearWaypoints();

        for (int i = 0; i < numberOfWaypoints; i++)
        {
            GameObject waypoint = new GameObject("Waypoint " + i);
            waypoint.transform.SetParent(transform);
            // Angles are evenly spaced by 360/numberOfWaypoints degrees, with
            // distanceBetweenWaypoints as the radius. Four waypoints at radius 2 sit at offsets
            // (2,0), (0,2), (-2,0), (0,-2).
            waypoint.transform.position = new Vector3(
                startPosition.x + Mathf.Cos(i * 2 * Mathf.PI / numberOfWaypoints) * distanceBetweenWaypoints,
                startPosition.y + Mathf.Sin(i * 2 * Mathf.PI / numberOfWaypoints) * distanceBetweenWaypoints,
                0
            );
        }

    }

    public void Rotate()
    {
        UpdateWaypoints();
        // Rotate all waypoints
        for (int i = 0; i < _waypoints.Count; i++)
        {
            Vector3 position = _waypoints[i].transform.position;
            // Rotates about the world origin, not the start position, and adds rotation on each
            // call, so two calls with 90 turn the points by 180.
            position = Quaternion.Euler(0, 0, rotation) * position;
            _waypoints[i].transform.position = position;
        }
    }

    public void OnDrawGizmos()
    {
        if (!drawGizmos) return; 

        UpdateWaypoints();

        // Draws an open path; the last waypoint is not joined back to the first, even after
        // DrawCircle.
        for (int i = 0; i < _waypoints.Count - 1; i++)
        {
            Gizmos.DrawLine(_waypoints[i].transform.position, _waypoints[i + 1].transform.position);
        }
    }

}
