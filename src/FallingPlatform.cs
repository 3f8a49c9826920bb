/*
 * Makes a platform shake after the player first lands on it, then drop away. The first player
 * collision sets a flag, and the next Update starts Shake, which clears the flag so it runs only
 * once. Shake jitters the platform between points 0.1 units either side of its start, then makes
 * the body dynamic and its collider a trigger, and pushes it down and left. The object destroys
 * itself once it falls below y = -600.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FallingPlatform : MonoBehaviour
{
    [SerializeField] private float _shakeDuration = 1f;

    private bool _playerOnPlatform;
    /// <summary>
    /// Latches after the first contact so later landings do not start another shake.
    /// </summary>
    private bool _playerWasOnPlatform;
    private bool _shakePos1Active = true;
    private bool _isShaking;

    private Rigidbody2D _rb;
    private Vector3 _shakePos1;
    private Vector3 _shakePos2;

    // Start is called before the first frame update
    private void Start()
    {
        _rb = GetComponent<Rigidbody2D>();
        // Both shake points are fixed from the start position, so the platform ends the shake 0.1
        // units off its original x.
        _shakePos1 = new Vector3(transform.position.x - .1f, transform.position.y, transform.position.z);
        _shakePos2 = new Vector3(transform.position.x + .1f, transform.position.y, transform.position.z);
    }

    // Update is called once per frame
    private void Update()
    {
        if (_playerOnPlatform)
        {
            StartCoroutine(Shake());
        }

        if (transform.position.y < -600)
        {
            Destroy(gameObject);
        }
    }

    private IEnumerator Shake()
    {
        _isShaking = true;
        _playerOnPlatform = false;
        yield return new WaitForSeconds(.01f);

        // 30 steps of 0.05 s take about 1.5 s before the platform drops.
        for (var i = 0; i < 30; i++)
        {
            if (_shakePos1Active)
            {
                transform.position = _shakePos1;
                _shakePos1Active = false;
            }
            else
            {
                transform.position = _shakePos2;
                _shakePos1Active = true;
            }

            yield return new WaitForSeconds(.05f);
        }

        _isShaking = false;
        _rb.bodyType = RigidbodyType2D.Dynamic;
        // As a trigger it no longer blocks the player, so it falls through rather than carrying
        // them.
        GetComponent<Collider2D>().isTrigger = true;
        _rb.AddForce(Vector2.down * 10, ForceMode2D.Impulse);
        _rb.AddForce(Vector2.left * 4, ForceMode2D.Impulse);
    }

    private void OnCollisionEnter2D(Collision2D other)
    {
        if (other.gameObject.CompareTag("Player") && !_playerWasOnPlatform)
        {
            _playerOnPlatform = true;
            _playerWasOnPlatform = true;
        }
    }
}
