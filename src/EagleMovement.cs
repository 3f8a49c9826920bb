/*
 * Moves the object back and forth along x between its start x and start x plus _moveRange at
 * constant speed, keeping its y and z. Move steps toward the current end point. Update then checks
 * whether that end is within 0.1 units, and if so reverses direction and flips the horizontal
 * scale.
 */
using UnityEngine;

public class EagleMovement : MonoBehaviour
{
    private bool _isFacingRight = true;
    private float _moveRange = 7f;
    /// <summary>
    /// Units per second, so crossing the 7-unit range takes about 1.17 seconds each way.
    /// </summary>
    private float _moveSpeed = 6f;
    private float _startPositionX;

    private void Awake()
    {
        // Captured once, so the range is measured from where the object was placed.
        _startPositionX = transform.position.x;
    }

    private void Update()
    {
        Move();
        if (_isFacingRight)
        {
            if (Vector3.Distance(transform.position, new Vector3(_startPositionX + _moveRange, transform.position.y, transform.position.z)) < 0.1f)
            {
                _isFacingRight = false;
                // Scale x is +1 while moving left and -1 while moving right.
                transform.localScale = new Vector3(1, transform.localScale.y, transform.localScale.z);
            }
        }
        else
        {
            if (Vector3.Distance(transform.position, new Vector3(_startPositionX, transform.position.y, transform.position.z)) < 0.1f)
            {
                _isFacingRight = true;
                transform.localScale = new Vector3(-1, transform.localScale.y, transform.localScale.z);
            }
        }
    }

    private void Move()
    {
        if (_isFacingRight)
            transform.position = Vector3.MoveTowards(transform.position, new Vector3(_startPositionX + _moveRange, transform.position.y, transform.position.z), _moveSpeed * Time.deltaTime);
        else
            transform.position = Vector3.MoveTowards(transform.position, new Vector3(_startPositionX, transform.position.y, transform.position.z), _moveSpeed * Time.deltaTime);
    }
}
