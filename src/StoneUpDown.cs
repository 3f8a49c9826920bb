/*
 * On Awake, caches the SpriteRenderer and records the sprite's height in _yMaxDown.
 */
using UnityEngine;

public class StoneUpDown : MonoBehaviour
{
    private float _yMaxDown = 0f;
    private float _pauseTime = 0.3f;
    private SpriteRenderer mesh;

    private void Awake()
    {
        mesh = GetComponent<SpriteRenderer>();
        _yMaxDown = mesh.sprite.bounds.size.y;
    }

    private void Update()
    {
    }
}
