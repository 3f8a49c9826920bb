/*
 * A coin pickup. On player contact it adds one to GameStatus.Coins, plays its sound, and hides its
 * sprite and any child light, then destroys itself once the clip has finished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Coins : MonoBehaviour
{
    
    private GameStatus _gameStatus;
    private AudioSource _coinSound;
    
    // Start is called before the first frame update
    void Start()
    {
        _gameStatus = FindObjectOfType<GameStatus>();
        _coinSound = GetComponent<AudioSource>();
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        // The enabled check stops the coin from being counted again while it waits, hidden, for
        // its sound to end.
        if (other.CompareTag("Player") && gameObject.GetComponent<SpriteRenderer>().enabled == true)
        {
            
            _gameStatus.Coins += 1;
            Debug.Log("Punkty gracza: " + _gameStatus.Coins);
            _coinSound.Play();
            gameObject.GetComponent<SpriteRenderer>().enabled = false;
            
            
            if (gameObject.GetComponentInChildren<UnityEngine.Rendering.Universal.Light2D>()!= null)
            {
                gameObject.GetComponentInChildren<UnityEngine.Rendering.Universal.Light2D>().enabled = false;
            }
            
            StartCoroutine(DestroyCoin());
        }
    }
    
    private IEnumerator DestroyCoin()
    {
        // Waiting for the clip's length lets the sound finish before its AudioSource is destroyed
        // with the object.
        yield return new WaitForSeconds(_coinSound.clip.length);
        Destroy(gameObject);
    }
}
