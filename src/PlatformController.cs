using System;
using UnityEngine;

/// <summary>
/// Moves the platform along its waypoints and makes objects entering its trigger its children so
/// they ride along. Expects a WaypointSystem under the same parent.
/// </summary>
[SelectionBase]
public class PlatformController : MonoBehaviour
{
    [SerializeField] private float speed = 2f;
    [SerializeField] private int snapPositionToWaypoint;
    [SerializeField] private bool moveAcrossAllWaypoints;
    [SerializeField] private bool moveFromEndToStart;
    [SerializeField] private Transform[] pathBasedOnWaypoints;

    /// <summary>
    /// Index into pathBasedOnWaypoints of the waypoint currently being approached.
    /// </summary>
    private int _destinationWaypointIndex;
    // Used for smoother moving from first to last waypoint
    private int _indexDirection = 1;
    private System.Collections.Generic.List<Transform> _waypoints;

    public void SnapPositionToWaypoint(int index)
    {
        snapPositionToWaypoint = index;
    }

    public void SnapToWaypoint()
    {
        // Uses the first WaypointSystem found under the parent; an index outside 0..Count-1 is
        // logged and the position is left alone.
        System.Collections.Generic.List<Transform> waypoints = transform.parent.GetComponentsInChildren<WaypointSystem>()[0].GetWaypoints();
        if (snapPositionToWaypoint < 0 || snapPositionToWaypoint >= waypoints.Count)
        {
            Debug.LogError("Invalid waypoint index");
            return;
        }
        transform.position = waypoints[snapPositionToWaypoint].position;
    }
    
    public void UpdatePath()
    {
        if (moveAcrossAllWaypoints)
        {
            WaypointSystem waypointSystem = transform.parent.GetComponentsInChildren<WaypointSystem>()[0];
            pathBasedOnWaypoints =  waypointSystem.GetWaypoints().ToArray();
        }
        else
        {
            // A one-entry array with a null element; Update cannot read a position from it.
            pathBasedOnWaypoints = new Transform[1];
        }
    }

    void Start()
    {
        _waypoints = transform.parent.GetComponentsInChildren<WaypointSystem>()[0].GetWaypoints();
        
        if (moveAcrossAllWaypoints) 
        {
            for (int i = 0; i < pathBasedOnWaypoints.Length; i++)
            {
                if (pathBasedOnWaypoints[i].position == transform.position)
                {
                    // Exact position match only: a platform not placed precisely on a waypoint
                    // keeps index 0. With 4 waypoints and the platform on index 3, it heads for 0.
                    _destinationWaypointIndex = i + 1;
                    // Check if platform is at last element and make it go to the first waypoint
                    if (_destinationWaypointIndex == pathBasedOnWaypoints.Length) _destinationWaypointIndex = 0;
                    // If the platform position is already set to the path, there is no need to check for other elements
                    break;
                }
            }
        }
    }

    void Update()
    {
        UpdateNextWaypoint();
        
        transform.position = Vector3.MoveTowards(transform.position, pathBasedOnWaypoints[_destinationWaypointIndex].position, speed * Time.deltaTime);
    }
    
    void UpdateNextWaypoint()
    {
        // 0.1 tolerance so MoveTowards does not have to land exactly on the point before the
        // target advances.
        if (Vector3.Distance(transform.position, pathBasedOnWaypoints[_destinationWaypointIndex].position) < 0.1f)
        {
            _destinationWaypointIndex += _indexDirection;
            
            // Loop mode: after the last waypoint go straight to the first. Otherwise ping-pong,
            // e.g. with 4 waypoints 0,1,2,3,2,1,0,1.
            if (moveFromEndToStart && _destinationWaypointIndex == pathBasedOnWaypoints.Length)
            {
                _destinationWaypointIndex = 0;
                _indexDirection = 1;
            }
            else
            {
                if (_destinationWaypointIndex == pathBasedOnWaypoints.Length)
                {
                    // Length - 2 turns back from the last waypoint; a single waypoint stays at 0.
                    _destinationWaypointIndex = Mathf.Max(pathBasedOnWaypoints.Length - 2, 0);
                    _indexDirection = -1;
                }
                else if (_destinationWaypointIndex == -1)
                {
                    _destinationWaypointIndex = 0;
                    _indexDirection = 1;
                }
            }
        }
    }

    // Move objects together with platform if they are on the platform
    void OnTriggerEnter2D(Collider2D other)
    {
        // ! The moving object should be the parent while the platform should always be the child object
        other.transform.SetParent(transform);
    }

    void OnTriggerExit2D(Collider2D other)
    {
        // Each rider that leaves is let go, however many stood on the platform.
        if (other.transform.parent == transform)
        {
            other.transform.SetParent(null);
        }
    }
}
