using UnityEngine;

/// <summary>
/// Pickup that heals by _healAmount, limited by GameStatus to its maximum health.
/// </summary>
public class HeartBehaviour : MonoBehaviour
{
    [SerializeField] private float _healAmount = 20;
    private GameStatus _gameStatus;
    // Start is called before the first frame update
    void Start()
    {
        _gameStatus = GameObject.Find("GameStatus").GetComponent<GameStatus>();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            // Destroy takes effect at the end of the frame, so the heal call below still runs.
            Destroy(gameObject);
            _gameStatus.HealPlayer(_healAmount);
        }
    }
}
