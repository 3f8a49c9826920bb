/*
 * A gate locked by keys that drops away under physics. CanInteract requires every listed key from
 * GameStatus. OnInteract frees the Rigidbody2D, pushes it right and plays its sound. Update
 * activates a linked object once the gate is a unit below its start, and destroys the gate after
 * eight units. Collisions set _state from whether the other body is above or below.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Within this file only Opened and Closed are assigned, from collisions.
/// </summary>
public enum GateState
{
    Opened,
    Opening,
    Closed,
    Closing
}

public class TrapGate : MonoBehaviour, Interactable
{
    [SerializeField] private float openAcceleration = 10.0f;
    [SerializeField] private float maxOpenSpeed = 15.0f;
    [SerializeField] private float fallAcceleration = 5.0f;
    [SerializeField] private GateState _state;
    [SerializeField] List<int> neededKeysIDs = new List<int>();
    private float _startY;
    [SerializeField] private GameObject _objectToEnableOnDestroy;

    private Rigidbody2D   rb;
    private GameStatus    _gameStatus;
    private float         startY;

    void Awake()
    {
        rb = GetComponent<Rigidbody2D>();
    }

    private void Start()
    {
        _gameStatus = FindAnyObjectByType<GameStatus>();

        startY = transform.position.y;
    }

    private void Update()
    {
        // startY is taken in Start. SetActive runs on every frame the gate is below this line, not
        // just once.
        if(transform.position.y < startY - 1)
        {
            _objectToEnableOnDestroy.SetActive(true);
        }

        if(transform.position.y < startY - 8)
        {
            Destroy(gameObject);
        }
    }

    public void OnInteract()
    {
        rb.constraints = RigidbodyConstraints2D.None;
        rb.AddForce(Vector2.right * openAcceleration, ForceMode2D.Impulse);

        GetComponent<AudioSource>().Play();
    }

    public (bool, string) CanInteract()
    {
        // Returns on the first missing key, so the message names only that key. An empty list
        // always allows interaction.
        foreach (var key in neededKeysIDs)
        {
            if (!_gameStatus.HasKey(key))
            {
                return (false, "Missing Key " + key);
            }
        }
        
        return (true, "");
    }

    public void OnCollisionEnter2D(Collision2D collision)
    {
        // Positive when this gate's pivot is above the other object's; for example, 2 versus 1
        // gives 1 and marks Opened unless _state is Closing.
        var relativeY = transform.position.y - collision.transform.position.y;

        if (relativeY > 0 && _state != GateState.Closing) 
        {
            _state = GateState.Opened;
            return;
        }

        if (relativeY < 0 & _state != GateState.Opening)
        {
            _state = GateState.Closed;
            return;
        }
    }
}
