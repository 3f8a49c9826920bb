/*
 * Drops a rock over and over. FixedUpdate adds a constant downward force on top of the body's own
 * physics. Once the rock reaches _destination's height, Update schedules ResetPosition after a
 * random 0.2 to 0.7 s, which puts the rock back at its start with zero velocity.
 */
using UnityEngine;

public class FallingRockBehaviour : MonoBehaviour
{
    [SerializeField] private Transform _destination;
    [SerializeField] private float _fallAcceleration = 1f;

    private Rigidbody2D _rb;
    private Vector3 _startPos;
    private bool _isResetting;

    // Start is called before the first frame update
    private void Start()
    {
        _startPos = transform.position;
        _rb = GetComponent<Rigidbody2D>();
    }

    private void FixedUpdate()
    {
        _rb.AddForce(Vector2.down * _fallAcceleration, ForceMode2D.Force);
    }

    // Update is called once per frame
    private void Update()
    {
        if (transform.position.y <= _destination.position.y && !_isResetting)
        {
            var randomWaitTime = Random.Range(.2f, .7f);
            // Stops Update from scheduling another reset on each frame while the rock waits below
            // the destination.
            _isResetting = true;
            Invoke(nameof(ResetPosition), randomWaitTime);
        }
    }

    private void ResetPosition()
    {
        transform.position = _startPos;
        _rb.linearVelocity = Vector2.zero;
        _isResetting = false;
    }
}
