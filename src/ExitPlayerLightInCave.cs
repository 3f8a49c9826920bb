using UnityEngine;

public class ExitPlayerLightInCave : MonoBehaviour
{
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
           // Only clears the flag; nothing here sets it back to true.
           _gameStatus.playerInCave = false; 
        }
    }
}
