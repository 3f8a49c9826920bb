/*
 * Finds the boss by tag at start. When the player enters this trigger while the boss is attacking
 * and hitPlayer is unset, it sets hitPlayer.
 */
using UnityEngine;

public class BossSword : MonoBehaviour
{
    
    private BossBehaviour _boss;

    
    void Start()
    {
        _boss = GameObject.FindGameObjectWithTag("Boss").GetComponent<BossBehaviour>();
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.CompareTag("Player") && !_boss.hitPlayer && _boss.IsAttacking)
        {
            _boss.hitPlayer = true;
        }
    }
}
