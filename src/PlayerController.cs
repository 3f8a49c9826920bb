/*
 * Drives a 2D platformer character: Update reads input and sets state flags for attacking, wall
 * sliding, wall jumping, dashing and jumping, and FixedUpdate turns those flags into Rigidbody2D
 * velocity. The two share fields such as _isCurrentlyDashing, _isWallSliding and _canMove, and
 * coroutines or Invoke clear the timed ones later. Update returns early in a fixed order: an
 * active dash blocks everything, blocked movement and pause block actions, and an attack blocks
 * wall, dash, jump and flip handling. Ground and wall checks are box casts against layer masks.
 */
using System.Collections;
using UnityEngine;

public class PlayerController : MonoBehaviour
{
    [SerializeField] private Transform wallCheck; 
    [SerializeField] private Transform groundCheck;
    [SerializeField] private LayerMask wallLayer;
    [SerializeField] private AudioSource jumpSound;
    // Allow outside scripts to modify this value
    public bool canMove
    {
        // Write-only for other scripts; Knockback and stopMoving also write _canMove, and
        // whichever finishes last decides whether movement is allowed.
        set => _canMove = value;
    }

    // Allow outside scripts to read this value
    public bool IsMoving
    {
        // True when horizontal input is not zero, that is when the player is pressing a direction.
        get => !Mathf.Approximately(_horizontalInputValue, 0f);
    }

    private bool _canMove = true;
    private float _horizontalInputValue;

    // Move & Jump
    private const float PlayerMaxSpeed = 9f;
    /// <summary>
    /// Units per second squared for ground speed; with a 0.02 s fixed step each step changes speed
    /// by 1.02, so going from 0 to 9 takes about 9 steps.
    /// </summary>
    private const float Acceleration = 51f;
    private float _currentPlayerSpeed;
    /// <summary>
    /// Used only by the double jump; the ground jump applies its own impulse of 600.
    /// </summary>
    private const float JumpingPower = 500f;
    private bool _canDoubleJump;
    private bool _isJumping;
    private bool _wasFalling;

    // Wall Jump and Sliding
    private bool _isWallSliding;
    // Needed for the transition between Dash and WallJump/Slide
    private float _slidingDirection;
    /// <summary>
    /// FixedUpdate clamps downward speed to -0.8 while wall sliding, so the player slides slowly
    /// instead of falling.
    /// </summary>
    private float _wallSlidingSpeed = 0.8f;
    private float _wallSlidingTime = 0.2f;
    /// <summary>
    /// Grace time: while sliding, the counter is reset to this value every frame, and after leaving
    /// the wall it counts down, so a jump within 0.2 s still counts as a wall jump.
    /// </summary>
    [SerializeField] private float _wallJumpingTime = 0.2f;
    [SerializeField] private float _wallJumpingDuration = 0.2f;
    private bool _isWallJumping;
    [SerializeField] private Vector2 _wallJumpingForce = new Vector2(40f, 60f);
    private float _wallJumpingDirection;
    private float _wallJumpingCounter;
    
    // Flip
    private bool _isFacingRight = true;

    // Dash
    private const float DashingTime = 0.15f;
    /// <summary>
    /// Doubled to 50 for a downward dash and set back to 25 only when the dash cooldown ends.
    /// </summary>
    private float _dashingVelocity = 25f;
    private const float DashingCooldown = 0.7f;
    private bool _canDash = true;
    private Vector2 _dashingDirection;
    private bool _isCurrentlyDashing;
    private bool _isDashingDown;
    private TrailRenderer _dashTrail;
    private bool _wasDashingDown;

    // Attack
    [SerializeField] public bool isAttacking;
    [SerializeField] private SwordBehaviour _swordBehaviour;
    /// <summary>
    /// Fixed when the attack starts, so airborne movement during the swing keeps pushing at 7 in
    /// that direction even if input changes.
    /// </summary>
    private short _attackDirection = 1;
    [SerializeField] private float _attackCooldown = 0.3f;
    private bool _canAttack = true;

    private Rigidbody2D _playerRigidbody2D;
    private LayerMask _groundLayer;
    private Animator animator;
    private ParticleSystem dust;
    private Animator DashingDownDustAnimation;
    [SerializeField] private GameObject jumpDust;
    private ParticleSystem slideDust;
    
    // Climb
    private bool _isLadder;
    private float _climbingSpeed = 9f;
    private bool _isClimbing;
    private float _verticalInputValue;
    
    // References
    private GameStatus _gameStatus;
    [SerializeField] private AudioSource attackSound;
    [SerializeField] private AudioSource dashSound;

    private void Awake()
    {
        // Characteristics of physics and environment
        _playerRigidbody2D = GetComponent<Rigidbody2D>();
        _groundLayer = LayerMask.GetMask("Ground");
        _dashTrail = GetComponent<TrailRenderer>();
        animator = GetComponent<Animator>();
        // These scene objects are found by name once; Awake fails if any of them is missing.
        dust = GameObject.Find("DustParticles").GetComponent<ParticleSystem>();
        DashingDownDustAnimation = GameObject.Find("DashingDownDust").GetComponent<Animator>();
        slideDust = GameObject.Find("SlideParticles").GetComponent<ParticleSystem>();
    }

    void Start()
    {
        _gameStatus = GameObject.Find("GameStatus").GetComponent<GameStatus>();
    }

    void Update()
    {
        _horizontalInputValue = Input.GetAxisRaw("Horizontal");
        _verticalInputValue = Input.GetAxisRaw("Vertical");

        // Skipping the rest keeps falling and landing handling from changing gravity or damping
        // while FixedUpdate drives the dash velocity.
        if (_isCurrentlyDashing) return;
        
        HandleFalling();
        HandleLanding();
        
        // Falling and landing still update above, so animations stay correct while movement is
        // blocked.
        if (!_canMove)
        {
            animator.SetBool("isAttacking", false);
            return;
        } 

        if (_gameStatus.gamePaused) return;
        
        HandleAttack();
        HandleStrongAttack();
        
        if (isAttacking) return;
        
        WallSlide();
        WallJumping();
        HandleDashing();
        // Double jump is checked before the ground jump, so the press that starts a ground jump
        // cannot also trigger the double jump in the same frame.
        HandleDoubleJumping();
        HandleJumping();
        HandleFlip();
    }

    void FixedUpdate()
    {
        // While a wall jump is active, nothing here overwrites the launch velocity set in
        // WallJumping, which lasts _wallJumpingDuration.
        if (_isWallJumping) return;

        if (_isClimbing) {
            animator.SetBool("isClimbing", true);
            _playerRigidbody2D.gravityScale = 0;
            _playerRigidbody2D.linearVelocity = new Vector2(_playerRigidbody2D.linearVelocity.x, _verticalInputValue * _climbingSpeed);
        }

        // Wall sliding takes priority; normal movement runs only when not dashing or sliding and
        // movement is allowed; a dash replaces velocity outright.
        if (IsWalled() && !isGrounded() && _isWallSliding)
        {
            _playerRigidbody2D.linearVelocity = new Vector2(_playerRigidbody2D.linearVelocity.x, Mathf.Clamp(_playerRigidbody2D.linearVelocity.y, -_wallSlidingSpeed, float.MaxValue));
        }
        else if (!_isCurrentlyDashing && !_isWallSliding && _canMove)
        {
            Move();
        }
        else if (_isCurrentlyDashing)
        {
            _playerRigidbody2D.linearVelocity = _dashingDirection.normalized * _dashingVelocity;

            // Keeps speed at input times max, for example 9 when holding right, so Move continues
            // at full speed after the dash instead of ramping up again.
            _currentPlayerSpeed = _horizontalInputValue * PlayerMaxSpeed;
        }
    }

    public bool IsFalling()
    {
        return _wasFalling;
    }

    private void HandleFalling()
    {
        // Any downward speed outside climbing switches to gravity 8 and damping 5, while jumps set
        // gravity 1 and damping 15, so falling is faster than rising.
        if (_playerRigidbody2D.linearVelocity.y < 0 && !_isClimbing)
        {
            animator.SetBool("isFalling", true);
            animator.SetBool("doubleJump", false);
            animator.SetBool("isClimbing", false);
            
            // Make falling faster than going up
            _playerRigidbody2D.linearDamping = 5f;
            _playerRigidbody2D.gravityScale = 8f;
            
            _wasFalling = true;
        }
    }

    private void HandleLanding()
    {
        if (isGrounded())
        {
            animator.SetBool("isGrabingWall", false);
            animator.SetBool("isOnGround", true);
            animator.SetBool("doubleJump", false);
            animator.SetBool("isJumping", false);
            
            _canDoubleJump = false;
            _isJumping = false;
        }
        if (isGrounded() && _wasFalling)
        {
            animator.SetBool("isFalling", false);
            _wasFalling = false;
            if (_wasDashingDown)
            {
                _wasDashingDown = false;
            }
        }
        // _canDoubleJump being true marks the double jump as used; clearing it on ground or on a
        // wall allows another double jump after the next jump.
        if (IsWalled()) _canDoubleJump = false;
    }
    
    public bool isGrounded()
    {
        Vector2 position = transform.position;
        position.y--;
        Vector2 direction = Vector2.down;
        float distance = 0.2f;

        // A 1 by 0.3 box centred one unit below the pivot is cast 0.2 downward on the Ground
        // layer; the collider converts to false when nothing was hit.
        RaycastHit2D hit = Physics2D.BoxCast(position, new Vector2(1, 0.3f), 0, direction, distance, _groundLayer);
        return hit.collider;
    }
    
    public void StopMovingAnimation()
    {
        animator.SetFloat("Speed", 0);
    }

    private void HandleAttack()
    {
        // Fast attack picks attackType 2 or 3, because the integer Random.Range excludes its upper
        // bound, and blocks further attacks for 0.3 s.
        if (Input.GetKeyDown(KeyCode.H) && !isAttacking && !_isWallSliding && _canAttack)
        {
            // Normal damage for fast attack
            _swordBehaviour.damage = _gameStatus.PlayerDamageFastAttack;
            _attackDirection = _isFacingRight ? (short)1 : (short)-1;
            isAttacking = true;
            attackSound.Play();
            animator.SetBool("isAttacking", true);
            animator.SetTrigger("Attack");
            animator.SetInteger("attackType", UnityEngine.Random.Range(2, 4));
            _canAttack = false;
            StartCoroutine(AttackCooldown(_attackCooldown));
        }
        if (!isAttacking)
        {
            // Clearing the sword's hit flag while idle lets the next swing register a new hit.
            _swordBehaviour.hit = false;
            animator.SetBool("isAttacking", false);
        }
    }

    private void HandleStrongAttack()
    {
        if (Input.GetKeyDown(KeyCode.G) && !isAttacking && !_isWallSliding && _canAttack)
        {
            _swordBehaviour.damage = _gameStatus.PlayerDamageStrongAttack;
            _attackDirection = _isFacingRight ? (short)1 : (short)-1;
            isAttacking = true;
            _canAttack = false;
            attackSound.Play();
            animator.SetBool("isAttacking", true);
            animator.SetTrigger("Attack");
            animator.SetInteger("attackType", 1);  // Force attack type 1 for "Strong_kick"
            // Strong attack doubles the cooldown, to 0.6 s with the default value.
            StartCoroutine(AttackCooldown(_attackCooldown * 2));
        }
        if (!isAttacking)
        {
            animator.SetBool("isAttacking", false);
        }
    }
    

    IEnumerator AttackCooldown(float cooldown)
    {
        yield return new WaitForSeconds(cooldown);
        _canAttack = true;
    }
    
    private void HandleDashing()
    {
        if (Input.GetKeyDown(KeyCode.LeftShift) && _canDash)
        {
            Dash();
        }
    }
    
    private void Dash()
    {
        // Pressing dash while sliding only turns the player around and does not use up the dash.
        if (_isWallSliding)
        {
            Flip();
            return;
        }

        _dashingDirection.x = Input.GetAxisRaw("Horizontal");
        
        _isCurrentlyDashing = true;
        _canDash = false;
        _dashTrail.emitting = true;
        
        // Any horizontal input gives a horizontal dash; with no horizontal input in the air, the
        // dash goes straight down at double speed and blocks movement for 0.645 s.
        if (!Mathf.Approximately(_dashingDirection.x, 0f))
        {
            _dashingDirection.y = 0;
            _isDashingDown = false;
            animator.SetBool("isDashingHorizontally", true);
            dashSound.Play();
        } else if (Mathf.Approximately(_dashingDirection.x, 0f) && !isGrounded())
        {
            animator.SetBool("isDashingDown", true);
            _dashingDirection.y = -1;
            _dashingVelocity *= 2;
            _isDashingDown = true;
            _wasDashingDown = true;
            StartCoroutine(stopMoving());
        }
        
        StartCoroutine(stopDashing());
    }
    
    private void HandleJumping()
    {
        // The _isJumping check stops a second ground jump before landing resets it.
        if (Input.GetButtonDown("Jump") && isGrounded() && !_isJumping)
        {
            animator.SetBool("isJumping", true);
            jumpSound.Play();
            _isJumping = true;
            CreateJumpDust();
            
            _playerRigidbody2D.linearDamping = 15f;
            _playerRigidbody2D.gravityScale = 1f;
            _playerRigidbody2D.AddForce(600f * Vector2.up, ForceMode2D.Impulse);
            animator.SetBool("isFalling", false);
        }
    }

    private void HandleDoubleJumping()
    {
        // Allowed only after a ground or wall jump has set _isJumping, and only once until ground
        // or a wall clears _canDoubleJump.
        if (Input.GetButtonDown("Jump") && !_isWallSliding && !_canDoubleJump && _isJumping)
        {
            animator.SetBool("doubleJump", true);
            _canDoubleJump = true;
            jumpSound.Play();
            
            _playerRigidbody2D.linearDamping = 15f;
            _playerRigidbody2D.gravityScale = 1f;
            _playerRigidbody2D.AddForce(JumpingPower * Vector2.up, ForceMode2D.Impulse);
            animator.SetBool("isFalling", false);
        }
    }

    private void HandleFlip()
    {
        if (_isWallSliding || _isWallJumping) return;
        
        // Flip the direction the player is facing accordingly to its moving
        if (_isFacingRight && _horizontalInputValue < 0f || !_isFacingRight && _horizontalInputValue > 0f)
        {
            Flip();
            if (isGrounded())
            {
                CreateRunningDust();
            }
        }
    }

    private void Flip()
    {
        _isFacingRight = !_isFacingRight;
        
        Vector3 localScale = transform.localScale;
        // Facing is stored as the sign of scale x, which WallJumping reads to choose the jump
        // direction.
        localScale.x *= -1f;
        transform.localScale = localScale;
        
        // Flip dust particles too
        Vector3 scale = dust.transform.localScale;
        scale.x *= -1;
        dust.transform.localScale = scale;
        
        Vector3 scale2 = slideDust.transform.localScale;
        scale2.x *= -1;
        slideDust.transform.localScale = scale2;
    }

    private IEnumerator stopDashing()
    {
        // The dash lasts 0.15 s, then another 0.7 s must pass before the next dash, so dashes
        // start at most every 0.85 s.
        yield return new WaitForSeconds(DashingTime);
        _isCurrentlyDashing = false;
        animator.SetBool("isDashingHorizontally", false);
        _dashTrail.emitting = false;
        _isDashingDown = false;
        
        yield return new WaitForSeconds(DashingCooldown);
        _canDash = true;
        _dashingVelocity = 25f;
    }

    private IEnumerator stopMoving()
    {
        _canMove = false;
        yield return new WaitForSeconds(0.645f);
        _canMove = true;
    }

    private void CreateRunningDust()
    {
        dust.Play();
    }

    private void CreateDashDownVfx()
    {
        DashingDownDustAnimation.Play("Dust", 0, 0.0f);
    }
    
    private void Move()
    {
        animator.SetFloat("Speed", Mathf.Abs(_horizontalInputValue));

        if (isGrounded())
        {
            animator.SetBool("isDashingDown", false);
            if (isAttacking) return;
            
            if (_horizontalInputValue != 0)
            {
                // The speed moves toward the target by at most Acceleration times the step, so it
                // rises and brakes gradually on the ground.
                _currentPlayerSpeed = Mathf.MoveTowards(_currentPlayerSpeed, _horizontalInputValue * PlayerMaxSpeed, Acceleration * Time.fixedDeltaTime);
            }
            else
            {
                _currentPlayerSpeed = Mathf.MoveTowards(_currentPlayerSpeed, 0, Acceleration * Time.fixedDeltaTime);
            }
        }
        else
        {
            // In the air, speed is set directly with no acceleration, and it is zeroed against a
            // Ground-layer wall so the player does not stick to it.
            if (IsCollidingWithGroundWall())
            {
                _currentPlayerSpeed = 0;
            } else if (isAttacking)
            {
                _currentPlayerSpeed = _attackDirection * 7;
            }
            else
            {
                _currentPlayerSpeed = _horizontalInputValue * 7f;
            }
        }
        
        _playerRigidbody2D.linearVelocity = new Vector2(_currentPlayerSpeed, _playerRigidbody2D.linearVelocity.y);
    }
    
    private bool IsWalled()
    {
        // A 0.2 by 1 box at wallCheck is cast 0.1 to the right on wallLayer only.
        RaycastHit2D hit = Physics2D.BoxCast(wallCheck.position, new Vector2(0.2f, 1), 0, Vector2.right, 0.1f, wallLayer);
        
        return hit.collider;
    }
    
    private bool IsCollidingWithGroundWall()
    {
        RaycastHit2D hit = Physics2D.BoxCast(wallCheck.position, new Vector2(0.2f, 1), 0, Vector2.right, 0.1f, _groundLayer);
        return hit.collider;
    }

    private void WallSlide()
    {
        if (IsWalled() && !isGrounded())
        {
            _isWallSliding = true;
            animator.SetBool("isGrabingWall", true);
            CreateSlideDust();
        }
        else
        {
            _isWallSliding = false;
            animator.SetBool("isGrabingWall", false);
        }
    }

    private void WallJumping()
    {
        if (_isWallSliding)
        {
            // Touching a wall again while the wall jump flag is still set ends the jump and sends
            // the player down at the jump force's y.
            if (_isWallJumping)
            {
                _playerRigidbody2D.linearVelocity = new Vector2(0, -_wallJumpingForce.y);
                _isWallJumping = false;
                return;
            }
            
            // Jump away from the wall: facing right with scale x 1 gives direction -1.
            _wallJumpingDirection = -transform.localScale.x;
            _wallJumpingCounter = _wallJumpingTime;

            // The player is back on a wall, so any pending end of an earlier wall jump is
            // cancelled.
            CancelInvoke(nameof(StopWallJumping));
        } else
        {
            _wallJumpingCounter -= Time.deltaTime;
        }

        if (Input.GetButtonDown("Jump") && _wallJumpingCounter > 0f)
        {
            _playerRigidbody2D.linearDamping = 15f;
            _playerRigidbody2D.gravityScale = 1f;
            jumpSound.Play();
            _isWallJumping = true;
            _isJumping = true;// To run the animation
            animator.SetBool("isJumping", true);
            animator.SetBool("isFalling", false);
            _playerRigidbody2D.linearVelocity = new Vector2(_wallJumpingForce.x * _wallJumpingDirection, _wallJumpingForce.y);
            _wallJumpingCounter = 0f;

            // Turns the player to face the launch direction if they are not already facing it.
            if (transform.localScale.x != _wallJumpingDirection) Flip();
            
            Invoke(nameof(StopWallJumping), _wallJumpingDuration);
        }
    }

    private void StopWallJumping()
    {
        _isWallJumping = false;
    }
    
    private void CreateJumpDust()
    {
        // Spawns the jump dust half a unit above the ground check point.
        Vector3 position = new Vector3(groundCheck.position.x, groundCheck.position.y + 0.5f, groundCheck.position.z);
        Instantiate(jumpDust, position, Quaternion.identity);
    }

    private void CreateSlideDust()
    {
        if (slideDust.isPlaying) return;
        
        slideDust.Play();
    }

    
    public void TakeDamage(int damage, Vector3 enemyPosition, float knockbackPlayerTime, float knockbackPlayerForce)
    {
        animator.SetBool("GetHit", true);
        _gameStatus.HitPlayer(damage);
        // Movement stays blocked until Knockback waits knockbackPlayerTime, so the impulse away
        // from the enemy is not overwritten by input.
        _canMove = false;
        Vector2 knockbackDirection = (transform.position - enemyPosition).normalized;
        _playerRigidbody2D.AddForce(knockbackDirection * knockbackPlayerForce, ForceMode2D.Impulse);
           
        StartCoroutine(Knockback(damage, knockbackPlayerTime));
    }
    
    private IEnumerator Knockback(int damage, float knockbackPlayerTime)
    {
        yield return new WaitForSeconds(knockbackPlayerTime);
        animator.SetBool("GetHit", false);
        _canMove = true;
    }
    
    public void Die()
    {
        // Destroying the object also stops every coroutine and pending Invoke on this component.
        Destroy(gameObject);
    }
}
