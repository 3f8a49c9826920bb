/*
 * On contact with an Enemy- or Boss-tagged object, applies damage through that object's component
 * and sets hit. Nothing here resets hit to false.
 */
using UnityEngine;

public class SwordBehaviour : MonoBehaviour
{
    public int damage = 50;
    public bool hit;

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.CompareTag("Enemy"))
        {
            hit = true;
            other.gameObject.GetComponent<Enemy>().TakeDamage(damage);
        }
        else if (other.gameObject.CompareTag("Boss"))
        {
            hit = true;
            other.gameObject.GetComponent<BossBehaviour>().TakeDamage(damage);
        }
    }
}
