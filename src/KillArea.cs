/*
 * Damages the player while they stay inside its trigger: entering deals damage at once and then
 * every second, and leaving stops it. With 25 damage, 2.5 seconds inside costs 75 health.
 */
using UnityEngine;

public class KillArea : MonoBehaviour
{
    [SerializeField]
    private float damage = 25.0f;

    private GameStatus _gameStatus;
    // Start is called before the first frame update
    void Start()
    {
        
        _gameStatus = GameObject.Find("GameStatus").GetComponent<GameStatus>();
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            InvokeRepeating("MakeNextDamage", 0f, 1f);
        }
        
    }
    
    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            CancelInvoke("MakeNextDamage");
        }
    }
    
    private void MakeNextDamage()
    {
        _gameStatus.PlayerHealth -= damage;
    }
}
