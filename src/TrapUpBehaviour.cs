/*
 * Drives a crushing stone that, once the player enters its trigger, shuttles between its start
 * height and offsetUp above it. Each arrival flips direction, tells the child StoneUpDamage
 * whether the next move is upward, and starts ResetTrap to pause. The stone rests longer at the
 * bottom than at the top. Its sound loops while moving, and the volume eases with horizontal
 * distance to the player.
 */
using System.Collections;
using UnityEngine;

public class TrapUpBehaviour : MonoBehaviour
{
    [SerializeField] private float offsetUp = 3.3f;
    [SerializeField] private float timeToWait = 0.3f;
    [SerializeField] public float Speed = 14.0f;
    [SerializeField] private float volumeDistanceEffect = 10.0f;

    private float _startingPositionY;
    private SpriteRenderer _spriteRenderer;
    private GameStatus _gameStatus;
    private bool _trapIsActivated = false;
    private bool _trapIsWaiting = false;
    private bool movingUp = false;

    private AudioSource _audioSource;
    private StoneUpDamage _stoneUpDamage;
    private PlayerController _playerController;

    void Start()
    {
        _startingPositionY = transform.position.y;
        _spriteRenderer = GetComponent<SpriteRenderer>();
        _gameStatus = GameObject.Find("GameStatus").GetComponent<GameStatus>();
        _audioSource = GetComponent<AudioSource>();
        _stoneUpDamage = GetComponentInChildren<StoneUpDamage>();
        _playerController = GameObject.Find("Player").GetComponent<PlayerController>();
    }

    /// <summary>
    /// Box-casts a strip 0.2 high just below the sprite's bottom edge and 0.6 narrower than the
    /// sprite, returning the collider hit or null.
    /// </summary>
    Collider2D IsPlayerUnderTrap()
    {
        Vector3 origin = new Vector2(transform.position.x, transform.position.y - _spriteRenderer.bounds.size.y / 2);
        Vector3 size = new Vector3(_spriteRenderer.bounds.size.x - 0.6f, 0.2f, 0);

        RaycastHit2D hit = Physics2D.BoxCast(origin, size, 0, Vector2.down, 0.2f);

        return hit.collider;
    }

    void Update()
    {
        // With this order the volume keeps adapting during pauses, while movement and sound
        // restarts wait.
        if (!_trapIsActivated) return;

        SoundVolumeDown();

        if (_trapIsWaiting) return;

        if(!_audioSource.isPlaying)
        {
            _audioSource.Play();
        }

        // With offsetUp 3.3 and Speed 14, a full rise takes about 0.24 s.
        var target = movingUp ? _startingPositionY + offsetUp : _startingPositionY;
        transform.position = new Vector3(transform.position.x, Mathf.MoveTowards(transform.position.y, target, Speed * Time.deltaTime), transform.position.z);

        // MoveTowards lands exactly on the target, so this test catches the arrival frame. On
        // first activation the stone is already at the start, so it flips to upward at once.
        if (Mathf.Abs(transform.position.y - target) < 0.01f)
        {
            // Assigned after the flip, so isMovingUp is true after reaching the bottom, where the
            // next move is upward.
            movingUp = !movingUp;
            _stoneUpDamage.isMovingUp = movingUp;
            StartCoroutine(ResetTrap());
        }
    }

    void SoundVolumeDown()
    {
        // Only horizontal distance counts: beyond volumeDistanceEffect on either side the volume
        // eases toward 0, otherwise toward 1.
        if(_playerController.transform.position.x > transform.position.x + volumeDistanceEffect || _playerController.transform.position.x < transform.position.x - volumeDistanceEffect)
        {
            _audioSource.volume = Mathf.Lerp(_audioSource.volume, 0, Time.deltaTime);
        }
        else
        {
            _audioSource.volume = Mathf.Lerp(_audioSource.volume, 1, Time.deltaTime);
        }
    }
    
    IEnumerator ResetTrap()
    {
        _trapIsWaiting = true;
        // movingUp true means the stone has just reached the bottom. It therefore rests timeToWait
        // there (0.3 s by default) and timeToWait/4 (0.075 s) at the top.
        yield return new WaitForSeconds(movingUp ? timeToWait : timeToWait / 4);
        _trapIsWaiting = false;
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if(other.CompareTag("Player"))
        {
            _trapIsActivated = true;
        }
    }
}
