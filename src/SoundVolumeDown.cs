/*
 * Once the player enters this trigger, eases the AudioSource toward targetVolume every frame. The
 * flag is never cleared, so the fade keeps running.
 */
using UnityEngine;

public class SoundVolumeDown : MonoBehaviour
{
    [SerializeField] private AudioSource audioSource;
    [SerializeField] private float targetVolume;
    private bool _isTriggered = false;

    void Update()
    {
        if(_isTriggered)
        {
            audioSource.volume = Mathf.Lerp(audioSource.volume, targetVolume, Time.deltaTime);
        }

    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if(other.CompareTag("Player"))
        {
            _isTriggered = true;
        }
    }
}
