using UnityEngine;

/// <summary>
/// Unlike the boss, this sprite faces right by default, so flipX is true when the player is to the
/// left or at the same x.
/// </summary>
public class AutoRotateToPlayer : MonoBehaviour
{
    private Transform _player;

    private SpriteRenderer _spriteRenderer;

    // Start is called before the first frame update
    void Start()
    {
        _player = GameObject.FindGameObjectWithTag("Player").transform;
        _spriteRenderer = GetComponent<SpriteRenderer>();
    }

    // Update is called once per frame
    void Update()
    {
        if (_player.position.x > transform.position.x)
        {
            _spriteRenderer.flipX = false;
            return;
        }
        _spriteRenderer.flipX = true;
    }
}
