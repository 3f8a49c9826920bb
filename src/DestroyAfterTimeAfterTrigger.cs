/*
 * Destroys this object _timeToDestroy seconds after any collider tagged Player enters its 2D
 * trigger.
 */
using UnityEngine;

public class DestroyAfterTimeAfterTrigger : MonoBehaviour
{
    [SerializeField] private float _timeToDestroy = 5f;

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.CompareTag("Player"))
        {
            Destroy(gameObject, _timeToDestroy);
        }
    }
}
