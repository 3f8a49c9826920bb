/*
 * Deals 1000 damage to a player or enemy entering this trigger, but only while isMovingUp is
 * false. TrapUpBehaviour updates that flag each time the stone stops.
 */
using UnityEngine;

public class StoneUpDamage : MonoBehaviour
{
    public bool isMovingUp = false;

    void OnTriggerEnter2D(Collider2D other)
    {
        if (isMovingUp)
        {
            return;
        }

        if (other.CompareTag("Player"))
        {
            GameObject.Find("GameStatus").GetComponent<GameStatus>().PlayerHealth -= 1000;
        }
        else if (other.CompareTag("Enemy"))
        {
            other.GetComponent<Enemy>().TakeDamage(1000);
        }
    }
}
