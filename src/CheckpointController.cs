/*
 * When the player enters its trigger, passes its transform and the inspector-set checkpoint number
 * to GameStatus.SetCheckpoint, which Start looks up by object name.
 */
using UnityEngine;

public class CheckpointController : MonoBehaviour
{
    [SerializeField]
    private int checkpointNumber;
    private GameStatus _gameStatus;
    
    void Start()
    {
        _gameStatus = GameObject.Find("GameStatus").GetComponent<GameStatus>();
    }

    void Update()
    {
        
    }
    
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            _gameStatus.SetCheckpoint(transform, checkpointNumber);
        }
    }
}
