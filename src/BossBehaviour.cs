/*
 * Runs a 2D boss fight. Each frame, Update eases the trailing health slider, faces the player and
 * fades the sprite toward the dodge colour or back, and, unless the game is paused, it also checks
 * teleporting, attacking and dodging. Incoming hits go through TakeDamage, which either starts a
 * dodge or lowers Health; the Health setter updates the bar, adds up lost health and starts death.
 * After more than 200 health is lost and a post-dodge window is open, the boss spawns an enemy and
 * teleports to another location. Coroutines clear the flags that gate attacks, dodges and
 * teleports, so those states depend on their timing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BossBehaviour : MonoBehaviour
{
    /// <summary>
    /// Teleport targets. The two waypoint lists below are indexed by the same location index, so
    /// each needs at least as many entries as this list.
    /// </summary>
    [SerializeField]
    private List<GameObject> _teleportLocations;
    [SerializeField]
    private List<GameObject> _waypointsForEachLocation;
    [SerializeField]
    private List<GameObject> _waypointsForEachLocation2;
    
    [SerializeField]
    private float _startHealth = 1000f;
    [SerializeField]
    private float _viewRangeX = 10f;
    [SerializeField]
    private float _viewRangeY = 3f;
    [SerializeField]
    private float _attackRangeX = 1f;
    [SerializeField]
    private float _attackRangeY = 1f;
    [SerializeField]
    private int _damage = 10;
    [SerializeField]
    private float _knockbackPlayerForce = 10f;
    [SerializeField]
    private float _knockbackPlayerDuration = 0.5f;
    [SerializeField]
    private float _durationBetweenAttacks = 0.6f;
    /// <summary>
    /// A percentage compared against Random.Range(0, 100), which returns 0 to 99, so 60 dodges 60
    /// of every 100 rolls.
    /// </summary>
    [SerializeField]
    private float _dodgeChance = 60f;
    [SerializeField] 
    private AnimationClip _attackAnimation;
    private bool _isTeleporting = false;
    
    private bool _canAutoRotate = true;
    private bool _canAttack = true;
    
    private PlayerController _player;
    private SpriteRenderer _bossSpriteRenderer;
    private Animator _bossAnimator;
    [SerializeField]
    private Slider _healthBar;
    [SerializeField]
    private Slider _healthBarBackground;
    [SerializeField]
    private AudioSource _getHitSound;
    [SerializeField]
    private AudioSource _attackSound;

    private bool _isAttacking = false;
    
    
    private bool _lerpingColor = false;
    private bool _isDodging = false;
    
    
    private bool _canDodge = false;
    private bool _canHandleDodging = false;
    
    [SerializeField]
    private float _lerpDuration = 0.02f;
    
    private Color _defaultColor = Color.white;
    
    private bool _startLerpingColor = false;
    
    
    private bool _isWaitingAfterAttack = false;
    [SerializeField]
    private GameObject enemyPrefab;


    [SerializeField]
    private Color _dodgeColor;
    [SerializeField] 
    private AnimationClip _deadAnimation;
    [SerializeField]
    private float _getHitCooldown = 0.5f;
    [SerializeField]
    private int _dodgeChanceAfterHit = 40;
    [SerializeField]
    private AnimationClip _getHitAnimation;
    [SerializeField] 
    private AnimationClip _teleportAnimation;
    [SerializeField]
    private AudioSource _teleportSound;
    
    
    private bool _canHandleAttack = true;
    
    private List<GameObject> _spawnedEnemies = new List<GameObject>();
    
    /// <summary>
    /// The index of the last location teleported to; GetNextLocationIndex never picks it twice in a
    /// row. Starting at 1 means the first teleport avoids location 1.
    /// </summary>
    private int _currentLocationIndex = 1;

    /// <summary>
    /// Health lost since the last teleport. HandleTeleporting resets it to 0 once it exceeds 200.
    /// </summary>
    private float _totalHealthLost = 0f;
    
    /// <summary>
    /// HandleDodging sets these flags, and each fade handler clears its own flag once the sprite's
    /// alpha is within 0.1 of its target.
    /// </summary>
    public bool playHideBossAnim = false;
    public bool playShowBossAnim = false;

    private bool _isWaitingAfterGetHit = false;


    public bool IsAttacking => _isAttacking;

    private float _health;
    public float Health
    {
        get
        {
            return _health;
        }
        set
        {
            // Every set shows the bar, including resets. The value is the fraction of start
            // health, so 750 of 1000 gives 0.75.
            _healthBar.transform.parent.gameObject.SetActive(true);
            _healthBar.value = value / _startHealth;
            // Adds the change on every set. For example, with 1000 start health, hits to 950 then
            // 900 add 50 and then 50, so the total is 100.
            _totalHealthLost += _health - value;
            _health = value;
            // Zero or below hides the bar, sets _dead so that Update stops, and starts the death
            // sequence.
            if(value <= 0)
            {
                _healthBar.transform.parent.gameObject.SetActive(false);
                _bossAnimator.SetBool("Die", true);
                _dead = true;
                StartCoroutine(Die());
            }
        }
    }

    private bool _isWaitingAfterTeleport = false;
    
    /// <summary>
    /// Going through the setter takes the healed amount off the total; it is then forced to 1 and
    /// the bar is hidden again.
    /// </summary>
    public void ResetHealth()
    {
        Health = _startHealth;
        _totalHealthLost = 1;
        _healthBar.transform.parent.gameObject.SetActive(false);
    }
    
    
    /// <summary>
    /// Destroys the enemies spawned during teleports and empties the list. An empty list returns
    /// early.
    /// </summary>
    public void ResetSpawnedEnemies()
    {
        if(_spawnedEnemies.Count == 0)
        {
            return;
        }
        foreach(GameObject enemy in _spawnedEnemies)
        {
            Destroy(enemy);
        }
        _spawnedEnemies.Clear();
    }

    private bool AllEnemiesDead()
    {
        // Unity objects that have been destroyed compare equal to null, so this is true once every
        // spawned enemy is gone, and also for an empty list.
        foreach(GameObject enemy in _spawnedEnemies)
        {
            if(enemy != null)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Waits for one death-animation length, then freezes the animator, shows the game-over dialog,
    /// pauses the game, starts EndLevel and hides the sprite.
    /// </summary>
    private IEnumerator Die()
    {
        yield return new WaitForSeconds(_deadAnimation.length);
        _bossAnimator.enabled = false;
        _gameOverDialog.SetActive(true);
        _gameStatus.gamePaused = true;
        StartCoroutine(EndLevel());
        _bossSpriteRenderer.enabled = false;
    }

    [SerializeField] 
    private GameObject _gameOverDialog;
    
    [SerializeField] 
    private Animator _levelAnimator;

    private GameStatus _gameStatus;

    private bool _dead = false;

    
    
    /// <summary>
    /// After one second, it waits frame by frame until the dialogue system is neither active nor
    /// displaying text. It then plays the end animation and deactivates the boss object.
    /// </summary>
    private IEnumerator EndLevel()
    {
        yield return new WaitForSeconds(1);
        while (_dialogueSystem.IsDialogueActive || _dialogueSystem.IsDisplayingText)
        {
            yield return null;
        }
        _levelAnimator.enabled = true;
        _levelAnimator.Play("EndGame");
        this.gameObject.SetActive(false);
    }


    private DialogueSystem _dialogueSystem;


    /// <summary>
    /// The background slider trails the main bar by covering 10% of the remaining gap each frame.
    /// For example, going from 1.0 toward 0.8 it reads 0.98, then 0.962.
    /// </summary>
    private void UpdateSliderHit()
    {
        if(_healthBar.transform.parent.gameObject.activeSelf)
        {
            _healthBarBackground.value = Mathf.Lerp(_healthBarBackground.value, _healthBar.value, 0.1f);
        }
    }

    private void Start()
    {
        _player = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerController>();
        _bossSpriteRenderer = GetComponent<SpriteRenderer>();
        _bossAnimator = GetComponent<Animator>();
        _health = _startHealth;
        _dialogueSystem = GameObject.Find("DialogueSystem").GetComponent<DialogueSystem>();
        _gameStatus = GameObject.Find("GameStatus").GetComponent<GameStatus>();

    }

    private bool _damageHandled;

    public bool hitPlayer;

    /// <summary>
    /// Turning, fading and the slider keep running while paused; teleport, attack and dodge logic
    /// run only when not paused. Attacks are skipped while _canHandleAttack is off, which hits,
    /// dodges and teleports switch off.
    /// </summary>
    private void Update()
    {
        if (_dead)
        {
            return;
        }
        UpdateSliderHit();
        HandleRotationTowardsPlayer();
        HideBossAnimHandler();
        ShowBossAnimHandler();
        if (_gameStatus.gamePaused)
        {
            return;
        }
        HandleTeleporting();
        if(_canHandleAttack)
        {
            HandleAttack();
        }
        HandleDodging();
    }

    private void HandleTeleporting()
    {

        // _isWaitingAfterDodge is true only while StopDodgingAfterHit runs, so a teleport happens
        // during a dodge window once the total is over 200. For example, five hits of 50 give 250,
        // and the next dodge starts the teleport.
        if(!_isTeleporting && !_isAttacking && _isWaitingAfterDodge && _totalHealthLost > 200 && Health > 0)
        {
            _totalHealthLost = 0;
            _isTeleporting = true;
            _canHandleAttack = false;
            _teleportSound.Play();
            StartCoroutine(Teleport());
        }
    }
    
    /// <summary>
    /// Spawns the enemy at the boss's current position halfway through the teleport animation.
    /// After the second half it moves to the new location and re-enables attacks.
    /// </summary>
    private IEnumerator Teleport()
    {
        _bossAnimator.SetBool("Teleport", true);
        yield return new WaitForSeconds(_teleportAnimation.length*0.5f);
        SpawnEnemy();
        yield return new WaitForSeconds(_teleportAnimation.length*0.5f);
        transform.position = _teleportLocations[GetNextLocationIndex()].transform.position;
        _bossAnimator.SetBool("Teleport", false);
        _isTeleporting = false;
        _canHandleAttack = true;
    }

    private int GetNextLocationIndex()
    {
        int nextIndex;

        do
        {
            // The integer overload excludes the maximum, so indices run from 0 to Count - 1. The
            // loop redraws until the result differs from the current location.
            nextIndex = UnityEngine.Random.Range(0, _teleportLocations.Count);
        } while (nextIndex == _currentLocationIndex);
        _currentLocationIndex = nextIndex;
        return nextIndex;
    }

    private void SpawnEnemy()
    {
        GameObject enemy = Instantiate(enemyPrefab, transform.position, Quaternion.identity);
        // Both waypoint lists use the teleport location nearest the player, not the location the
        // boss is moving to.
        enemy.GetComponent<Enemy>().SetWaypoints(_waypointsForEachLocation[WhichLocationIsPlayerClosestTo()].transform, _waypointsForEachLocation2[WhichLocationIsPlayerClosestTo()].transform);
        enemy.GetComponent<Enemy>().SetPlayer(_player.gameObject.transform);
        _spawnedEnemies.Add(enemy);
    }

    private int WhichLocationIsPlayerClosestTo()
    {
        int closestLocation = 0;
        float closestDistance = float.PositiveInfinity;
        // The comparison is strict, so on equal distances the lower index wins.
        for (int i = 0; i < _teleportLocations.Count; i++)
        {
            float distance = Vector3.Distance(_player.transform.position, _teleportLocations[i].transform.position);
            if(distance < closestDistance)
            {
                closestDistance = distance;
                closestLocation = i;
            }
        }
        return closestLocation;
    }

    private void HandleRotationTowardsPlayer()
    {
        if (!_canAutoRotate)
        {
            return;
        }
        RotateTowardsPlayer();
    }

    private void RotateTowardsPlayer()
    {
        // if player is near horizontally and near vertically
        if (Mathf.Abs(_player.transform.position.x - transform.position.x) < _viewRangeX && Mathf.Abs(_player.transform.position.y - transform.position.y) < _viewRangeY) 
        {
            if (_player.transform.position.x < transform.position.x)
            {
                _bossSpriteRenderer.flipX = false; 
                return;
            }
            _bossSpriteRenderer.flipX = true;
        }
    }

    private void HandleAttack()
    {
        // if player is near and attack speed is ok
        if (IsPlayerInAttackRange() && !_isAttacking && !_isDodging && !_isWaitingAfterAttack)
        {
            // Auto-turning stays off for the whole attack and its cooldown, and AttackCooldown
            // turns it back on.
            _canAutoRotate = false;
            _isAttacking = true;
            _attackSound.Play();
            StartCoroutine(AttackPlayer());
        }
    }

    private bool IsPlayerInAttackRange()
    {
        // if player is near horizontally and near vertically
        if (Mathf.Abs(_player.transform.position.x - transform.position.x) < _attackRangeX && Mathf.Abs(_player.transform.position.y - transform.position.y) < _attackRangeY) 
        {
            return true;
        }
        
        return false;
    }
    /// <summary>
    /// Faces the player once at the start, because auto-turning is off. Damage is checked at 80% of
    /// the attack animation and lands only if the player is still in range at that moment; the
    /// remaining 20% then plays before the cooldown starts.
    /// </summary>
    private IEnumerator AttackPlayer()
    {
        _damageHandled = false;
        RotateTowardsPlayer();
        
        
        
        _bossAnimator.SetBool("Attack", true);
        yield return new WaitForSeconds(_attackAnimation.length*0.8f);
        
        if (IsPlayerInAttackRange())
        {
            _player.TakeDamage(_damage, transform.position, _knockbackPlayerDuration, _knockbackPlayerForce);
        }
        
        yield return new WaitForSeconds(_attackAnimation.length*0.2f);
        _bossAnimator.SetBool("Attack", false);
        _isAttacking = false;

        StartCoroutine(AttackCooldown());
    }

    private IEnumerator AttackCooldown()
    {
        // The cooldown is drawn from 0.2 s below to 0.1 s above the base, so a base of 0.6 gives
        // 0.4 to 0.7 s.
        float cooldown = UnityEngine.Random.Range(_durationBetweenAttacks - 0.2f, _durationBetweenAttacks + 0.1f);
        _isWaitingAfterAttack = true;
        yield return new WaitForSeconds(cooldown);
        _isWaitingAfterAttack = false;
        _canAutoRotate = true;
    }

    /// <summary>
    /// A player attack latches _startLerpingColor. While the boss dodges with the latch set, the
    /// hide fade is requested; otherwise the show fade is requested and the latch is cleared.
    /// </summary>
    private void HandleDodging()
    {
        
        if(_player.isAttacking)
        {
            _startLerpingColor = true;
        }
        
        if (_isDodging && _startLerpingColor)
        {
            playHideBossAnim = true;
            playShowBossAnim = false;
        }
        else
        {
            playShowBossAnim = true;
            playHideBossAnim = false;
            _startLerpingColor = false;
        }
    }

    void HideBossAnimHandler()
    {
        
        if (playHideBossAnim)
        {
            LerpSpriteColor(_dodgeColor, _lerpDuration);
            // Only alpha ends the fade; the RGB channels may still differ from the target.
            if (Mathf.Abs(_bossSpriteRenderer.color.a - _dodgeColor.a) < 0.1f)
            {
                playHideBossAnim = false;
            }
        }
    }

    void ShowBossAnimHandler()
    {
        
        if(playShowBossAnim)
        {
            // The return fade uses a quarter of the duration, so it moves four times as fast.
            LerpSpriteColor(_defaultColor, _lerpDuration/4);
            if(Mathf.Abs(_bossSpriteRenderer.color.a - _defaultColor.a) < 0.1f)
            {
                playShowBossAnim = false;
            }
        }
    }

    private void LerpSpriteColor(Color targetColor, float duration)
    {
        // Covers deltaTime/duration of the remaining gap each frame. At 144 fps with 0.02 s, that
        // is about 35% per frame; Color.Lerp clamps values above 1 to the target.
        _bossSpriteRenderer.color = Color.Lerp(_bossSpriteRenderer.color, targetColor, Time.deltaTime/duration);
    }

    /// <summary>
    /// Hits are ignored while the boss is attacking, dodging or dead. When a dodge roll fails during
    /// the post-dodge window, no damage is taken.
    /// </summary>
    public void TakeDamage(float damage)
    {
        if(!_isAttacking && !_isDodging && !_dead)
        {
            if (UnityEngine.Random.Range(0, 100) < _dodgeChance)
            {
                // A dodge blocks attacks and further hits until StopDodgingAfterHit clears it.
                _isDodging = true;
                _canHandleAttack = false;
                StartCoroutine(StopDodgingAfterHit());
            }
            else if(!_isWaitingAfterDodge)
            {
                Health -= damage;
                _canHandleAttack = false;
                _getHitSound.Play();
                _bossAnimator.SetBool("GetHit", true);
                StartCoroutine(StopGetHitAnimation());
            }
            
        }

    }

    /// <summary>
    /// Re-enables attacks once the get-hit animation has finished.
    /// </summary>
    private IEnumerator StopGetHitAnimation()
    {
        yield return new WaitForSeconds(_getHitAnimation.length);
        _bossAnimator.SetBool("GetHit", false);
        _canHandleAttack = true;
    }
    
    /// <summary>
    /// Sets the post-dodge window that also gates teleporting; the dodge and window last
    /// _getHitCooldown seconds. Attacks stay off if a teleport started meanwhile; it turns them
    /// back on.
    /// </summary>
    private IEnumerator StopDodgingAfterHit()
    {
        _isWaitingAfterDodge = true;
        yield return new WaitForSeconds(_getHitCooldown);
        _isWaitingAfterDodge = false;
        _canHandleAttack = !_isTeleporting;
        _isDodging = false;
    }
    
    private bool _isWaitingAfterDodge = false;
    
    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.CompareTag("Player"))
        {
            // Body contact deals a quarter of the attack damage using integer division, so 10
            // gives 2.
            _player.TakeDamage(_damage/4, transform.position, _knockbackPlayerDuration, _knockbackPlayerForce);
        }
    }
}
