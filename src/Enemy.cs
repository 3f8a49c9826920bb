/*
 * Drives a 2D enemy that patrols its waypoints, chases the player when close on both axes, attacks
 * at short range, and can be knocked back and killed. Update does nothing until there are
 * waypoints and the start delay is over. It then updates the trailing health bar and stops on
 * death, pause or game over. Otherwise it runs the attack, movement and chase checks in that
 * order. Timed coroutines move the enemy between patrolling, chasing and attacking by setting
 * shared flags. Damage goes through the Health property, which updates the bar and, at zero,
 * awards coins and removes the enemy after its death clip.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Enemy : MonoBehaviour
{
    [Header("Movement")] [SerializeField] private float patrolSpeed = 2f;
    [SerializeField] private float chaseSpeed = 3.5f;
    [SerializeField] private float waitTime = 1f;
    [SerializeField] private float jumpForce = 10f;

    /// <summary>
    /// Update returns early on an empty array; the patrol visits the waypoints in order and wraps
    /// back to the first.
    /// </summary>
    [Header("Points")] [SerializeField] private Transform[] waypoints;
    [SerializeField] private Transform player;

    /// <summary>
    /// HandleChase compares this against the full 2D distance, not just the x gap. chaseRangeY
    /// separately limits the vertical gap.
    /// </summary>
    [Header("Ranges")] [SerializeField] private float chaseRangeX = 5f;

    [SerializeField] private float chaseRangeY = 2f;
    /// <summary>
    /// The attack range is a box: both the x gap and the y gap must be under their limits.
    /// </summary>
    [SerializeField] private float attackRangeX = 1.5f;

    [SerializeField] private float attackRangeY = 1f;
    [SerializeField] private float attackDelay = 1f;
    [SerializeField] private float knockbackForce = 5f;

    [Header("Attack")] [SerializeField] private int damage = 10;

    [SerializeField] private float knockbackPlayerTime = 0.5f;
    [SerializeField] private float knockbackPlayerForce = 50f;

    [Header("Animations")] [SerializeField] private AnimationClip attackAnimation;

    [SerializeField] private AnimationClip deathAnimation;

    [Header("Sounds")] [SerializeField] private AudioSource hitSound;

    [SerializeField] private AudioSource attackSound;

    [SerializeField] private float startHealth = 100f;
    [SerializeField] private float waitAfterHit = 0.5f;

    [SerializeField] private float dodgeChance = 50f;
    [SerializeField] private float dodgeTime = 0.5f;
    [SerializeField] private float dodgeForce = 5f;
    [SerializeField] private float dodgeRange = 1f;

    [SerializeField] private bool shouldAttackPlayer = true;
    [SerializeField] private bool shouldChasePlayer = true;
    [SerializeField] private bool shouldTakeDamage = true;

    /// <summary>
    /// Seconds after Start during which Update does nothing; zero or less skips the wait.
    /// </summary>
    [SerializeField] private float _delayBeforeSimulation = 0.5f;
    private float _health;

    /// <summary>
    /// True from a hit until Knockback finishes, so HandleMovement leaves the knockback impulse to
    /// move the body.
    /// </summary>
    private bool _getHit;

    private PlayerController _playerController;
    private GameStatus _gameStatus;

    [SerializeField] private Slider slider;

    private float Health
    {
        get => _health;
        set
        {
            // The bar is shown on the first health change and stays shown. The slider holds the
            // remaining fraction, e.g. 70 of 100 gives 0.7.
            slider.transform.parent.gameObject.SetActive(true);
            slider.value = value / startHealth;
            _health = value;

            // Runs once: a hit landing during the death clip awards no more coins.
            if (_health <= 0 && !isDead)
            {
                animator.SetBool("Die", true);
                isDead = true;
                _gameStatus.Coins += 30;
                coinSound.Play();
                StartCoroutine(Die());
            }
        }
    }

    [SerializeField] private Slider sliderHit;
    [SerializeField] private AudioSource coinSound;
    private bool isDead;
    private bool isPatrolling = true;
    private int currentWaypointIndex;

    private bool isChasing;
    private bool isAttacking;
    private Rigidbody2D rb;
    private Animator animator;

    private bool _isSimulating = true;
    /// <summary>
    /// Replaces the patrol with exactly two points. currentWaypointIndex is kept as is, so it must
    /// already be 0 or 1.
    /// </summary>
    public void SetWaypoints(Transform waypoint1, Transform waypoint2)
    {
        waypoints = new Transform[2];
        waypoints[0] = waypoint1;
        waypoints[1] = waypoint2;
    }

    private IEnumerator Die()
    {
        // Waits the death clip's length so the animation finishes before the object is removed.
        yield return new WaitForSeconds(deathAnimation.length);
        Destroy(gameObject);
    }

    /// <summary>
    /// Start caches _playerController from this transform, so a player set after Start changes the
    /// chase and attack target but not whom contact damage hits.
    /// </summary>
    public void SetPlayer(Transform player)
    {
        this.player = player;
    }

    // Start is called before the first frame update
    private void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        // Keeps knockback impulses from spinning the body.
        rb.constraints = RigidbodyConstraints2D.FreezeRotation;
        animator = GetComponent<Animator>();
        if (player == null)
        {
            player = GameObject.FindGameObjectWithTag("Player").transform;
        }

        // Set on the field directly, so the bar stays hidden and no death check runs at start.
        _health = startHealth;

        _playerController = player.GetComponent<PlayerController>();

        _gameStatus = GameObject.Find("GameStatus").GetComponent<GameStatus>();
        _gameStatus = FindAnyObjectByType<GameStatus>();

        if (_delayBeforeSimulation > 0)
        {
            StartCoroutine(WaitBeforeSimulation());
        }
    }
    
    private IEnumerator WaitBeforeSimulation()
    {
        _isSimulating = false;
        yield return new WaitForSeconds(_delayBeforeSimulation);
        _isSimulating = true;
    }

    private void Update()
    {
        if (waypoints.Length == 0 || !_isSimulating)
        {
            return;
        }

        // Comes before the death and pause check, so the trailing bar keeps catching up while dead
        // or paused.
        if (shouldTakeDamage)
        {
            UpdateSliderHit();
        }

        if (isDead || _gameStatus.gamePaused || _gameStatus.gameOver) return;

        if (shouldAttackPlayer)
        {
            HandleAttack();
        }

        HandleMovement();

        if (shouldChasePlayer)
        {
            HandleChase();
        }
    }

    private void UpdateSliderHit()
    {
        if (slider.transform.parent.gameObject.activeSelf)
        {
            // The trailing bar closes 10% of its gap each frame: dropping from 1.0 toward 0.7, it
            // reads 0.97, then 0.943.
            sliderHit.value = Mathf.Lerp(sliderHit.value, slider.value, 0.1f);
        }
    }

    private bool IsPlayerInAttackRange()
    {
        if (Mathf.Abs(player.transform.position.x - transform.position.x) < attackRangeX &&
            Mathf.Abs(player.transform.position.y - transform.position.y) < attackRangeY)
        {
            return true;
        }

        return false;
    }

    private void RotateTowardsPlayer()
    {
        var theScale = transform.localScale;

        // Flips the body's x scale to face the player, and gives the health bar's holder an x
        // scale of the same sign.
        if (player.position.x < transform.position.x && theScale.x > 0)
        {
            theScale.x *= -1;
            transform.localScale = theScale;
            if (shouldTakeDamage)
            {
                slider.transform.parent.localScale = new Vector3(-0.01f, 0.01f, 0.01f);
            }
        }
        else if (player.position.x > transform.position.x && theScale.x < 0)
        {
            theScale.x = Mathf.Abs(theScale.x);
            transform.localScale = theScale;
            if (shouldTakeDamage)
            {
                slider.transform.parent.localScale = new Vector3(0.01f, 0.01f, 0.01f);
            }
        }
    }

    private void HandleAttack()
    {
        // Attacks start only from the chase state. A player who walks into range during patrol is
        // picked up by HandleChase at the end of this Update and attacked on the next frame.
        if (IsPlayerInAttackRange() && !isAttacking && isChasing)
        {
            isChasing = false;
            isPatrolling = false;
            // Blocks movement and new attacks until WaitAfterAttack clears it.
            isAttacking = true;
            animator.SetBool("isMoving", false);
            attackSound.Play();
            StartCoroutine(Attack());
        }
        else
        {
            if (!isChasing)
            {
                animator.SetBool("Attack", false);
            }
        }
    }

    private IEnumerator Attack()
    {
        RotateTowardsPlayer();

        animator.SetBool("Attack", true);
        // Damage lands at 75% of the clip and only if the player is still in range. A 0.8 s clip
        // checks at 0.6 s and ends at 0.8 s.
        yield return new WaitForSeconds(attackAnimation.length * .75f);
        if (IsPlayerInAttackRange())
        {
            Debug.Log("Player hit");
            player.GetComponent<PlayerController>().TakeDamage(damage, transform.position, knockbackPlayerTime,
                knockbackPlayerForce);
        }

        yield return new WaitForSeconds(attackAnimation.length * .25f);
        animator.SetBool("Attack", false);

        StartCoroutine(WaitAfterAttack());
    }


    private IEnumerator WaitAfterAttack()
    {
        yield return new WaitForSeconds(attackDelay);
        // Goes straight back to chasing, so another attack can start on the next frame if the
        // player is still close.
        isChasing = true;
        isPatrolling = false;
        isAttacking = false;
    }

    public void TakeDamage(int damage)
    {
        if (!shouldTakeDamage)
        {
            return;
        }

        // A hit that lands while the Attack bool is set is ignored entirely: no sound, knockback
        // or damage.
        if (animator.GetBool("Attack")) return;

        hitSound.Play();
        animator.SetBool("isMoving", false);
        _getHit = true;
        isChasing = false;
        animator.SetBool("GetHit", true);

        // Pushes away from the player. Normalizing makes the impulse knockbackForce whatever the
        // distance.
        var knockbackDir = (Vector2)(transform.position - player.position).normalized;
        rb.AddForce(knockbackDir * knockbackForce, ForceMode2D.Impulse);
        StartCoroutine(Knockback(damage));
    }

    private IEnumerator Knockback(int damage)
    {
        // Velocity is zeroed 0.17 s after the push, and only then is health reduced, so the bar
        // change and any death follow the knockback.
        yield return new WaitForSeconds(.17f);
        animator.SetBool("GetHit", false);
        rb.linearVelocity = Vector2.zero;
        Health -= damage;
        _getHit = false;

        StartCoroutine(WaitAfterKnockback());
    }

    private IEnumerator WaitAfterKnockback()
    {
        yield return new WaitForSeconds(waitAfterHit);
        // Resumes the chase even if the player is far away. A chase ends only on a hit, an attack
        // or reaching the current waypoint in MoveInXAxis.
        isChasing = true;
        isPatrolling = false;
    }

    private void HandleChase()
    {
        if (Vector2.Distance(transform.position, player.position) < chaseRangeX &&
            Mathf.Abs(player.position.y - transform.position.y) < chaseRangeY)
        {
            isChasing = true;
            isPatrolling = false;
        }
    }

    private void HandleMovement()
    {
        // No movement during knockback or an attack.
        if (_getHit || isAttacking) return;
        if (isChasing)
        {
            RotateTowardsPlayer();
        }
        else if (isPatrolling)
        {
            RotateTowardsWaypoint();
        }

        // Always passes the player's x; GetNextPosition only uses it while chasing. Patrol moves at
        // patrolSpeed.
        MoveInXAxis(player.position.x);
    }

    private void RotateTowardsWaypoint()
    {
        var theScale = transform.localScale;

        if (waypoints[currentWaypointIndex].position.x < transform.position.x && theScale.x > 0)
        {
            theScale.x *= -1;
            transform.localScale = theScale;
            if (shouldTakeDamage)
            {
                slider.transform.parent.localScale = new Vector3(-0.01f, 0.01f, 0.01f);
            }
        }
        else if (waypoints[currentWaypointIndex].position.x > transform.position.x && theScale.x < 0)
        {
            theScale.x = Mathf.Abs(theScale.x);
            transform.localScale = theScale;
            if (shouldTakeDamage)
            {
                slider.transform.parent.localScale = new Vector3(0.01f, 0.01f, 0.01f);
            }
        }
    }

    private void MoveInXAxis(float x)
    {
        animator.SetBool("isMoving", true);
        var nextPosition = GetNextPosition(x);

        // Chasing moves at chaseSpeed; everything else moves at patrolSpeed.
        transform.position = Vector2.MoveTowards(transform.position, nextPosition, (isChasing ? chaseSpeed : patrolSpeed) * Time.deltaTime);

        // Reaching the waypoint the patrol heads for, even mid-chase, drops the chase and advances
        // the patrol index.
        if (Mathf.Abs(transform.position.x - waypoints[currentWaypointIndex].position.x) < 0.1f)
        {
            isChasing = false;
            isPatrolling = true;
            SetNextWaypoint();
        }
    }

    /// <summary>
    /// While chasing, the target keeps the enemy's own y, so the movement stays horizontal. While
    /// patrolling, it is the waypoint's full position, so y can change too.
    /// </summary>
    private Vector2 GetNextPosition(float x)
    {
        Vector2 nextPosition;
        if (isChasing)
        {
            nextPosition = new Vector2(x, transform.position.y);
        }
        else
        {
            nextPosition = waypoints[currentWaypointIndex].position;
        }

        return nextPosition;
    }

    private void SetNextWaypoint()
    {
        // Wraps around, e.g. with three waypoints the index runs 0, 1, 2, 0.
        if (currentWaypointIndex == waypoints.Length - 1)
        {
            currentWaypointIndex = 0;
        }
        else
        {
            currentWaypointIndex++;
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        // Contact does a quarter of the damage with integer division, so 10 gives 2, and 1.5 times
        // the knockback, so 50 becomes 75.
        if (other.gameObject.CompareTag("Player") && !isDead)
        {
            _playerController.TakeDamage(damage / 4, transform.position, knockbackPlayerTime,
                knockbackPlayerForce * 1.5f);
        }
    }
}
