using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Key pickup. It hides right away but stays alive until its sound has finished playing.
/// </summary>
public class KeyBehaviour : MonoBehaviour
{
    [SerializeField] private int _keyID;
    private GameStatus _gameStatus;
    private AudioSource _audioSource;
    
    // Start is called before the first frame update
    void Start()
    {
        _gameStatus = FindAnyObjectByType<GameStatus>();
        _audioSource = GetComponent<AudioSource>();
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            _audioSource.Play();
            // Recorded before any delay, so keys given out instantly; the collider is switched off
            // so the key is taken once.
            _gameStatus.AddKey(_keyID);
            GetComponent<SpriteRenderer>().enabled = false;
            GetComponent<Collider2D>().enabled = false;
            GetComponentInChildren<UnityEngine.Rendering.Universal.Light2D>().intensity = 0;
            StartCoroutine(DestroyKey());
        }
    }

    IEnumerator DestroyKey()
    {
        // Waits for the full clip length so destroying the object does not cut the sound off.
        yield return new WaitForSeconds(_audioSource.clip.length);
        Destroy(gameObject);
    }
}
