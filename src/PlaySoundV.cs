/*
 * Plays its audio source the first time the player enters the trigger. Later entries are ignored
 * because _played stays set.
 */
using UnityEngine;

public class PlaySoundV : MonoBehaviour
{
    [SerializeField]
    public AudioSource audioSource;
    private bool _played = false;
    
    public void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.CompareTag("Player"))
        {
            if(!_played)
            {
                _played = true;
                audioSource.Play();
            }
        }
    }
    
}
