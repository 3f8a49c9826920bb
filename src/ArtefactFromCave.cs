/*
 * When the player touches the artefact, it plays a sound, marks the artefact as collected in
 * GameStatus, shows a message and hides the sprite. It then destroys the object two seconds later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ArtefactFromCave : MonoBehaviour
{
    private GameStatus _gameStatus;
    [SerializeField]
    private GameObject message;
    
    private AudioSource _audioSource;
    
    // Start is called before the first frame update
    void Start()
    {
        _gameStatus = GameObject.Find("GameStatus").GetComponent<GameStatus>();
        _audioSource = GetComponent<AudioSource>();
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {

            _audioSource.Play();
            _gameStatus.haveArtefactFromCave = true;
            message.SetActive(true);
            
            GetComponent<SpriteRenderer>().enabled = false;
            StartCoroutine(DeleteArtefact());
        }
    }
    
    private IEnumerator DeleteArtefact()
    {
        // The delay keeps the object alive so its AudioSource can keep playing after the sprite is
        // hidden.
        yield return new WaitForSeconds(2);
        Destroy(gameObject);
    }
}
