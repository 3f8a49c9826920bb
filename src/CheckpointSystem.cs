/*
 * Keeps the checkpoints the player has reached on a stack and restores game state from the newest
 * one. LoadLastCheckpoint restores that checkpoint's object, moves the player there, and reads
 * coins, health, time, artefact and damage values from PlayerPrefs. It then hides the game-over
 * screen and shows the HUD.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CheckpointSystem : MonoBehaviour
{
    
    private Stack<Transform> _checkpoints = new Stack<Transform>();
    
    private GameObject _HUD;

    private PlayerController _player;
    
    [SerializeField] 
    private GameObject _gameOver;
    
    
    private GameStatus _gameStatus;
    
    // Start is called before the first frame update
    void Start()
    {
        _HUD = GameObject.Find("HUD");
        _player = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerController>();
        _gameStatus = GameObject.Find("GameStatus").GetComponent<GameStatus>();
        
    }


    public void SaveCheckpoint(Transform checkpoint)
    {
        // A checkpoint already on the stack is ignored, so revisiting an older one does not make
        // it the newest again.
        if (CheckIfCheckpointExists(checkpoint))
        {
            return;        
        }
       
        // Only the level time is written here; the other keys read on load are not.
        PlayerPrefs.SetFloat("LevelTime", _gameStatus.LevelTime);
        _checkpoints.Push(checkpoint);
    }

    public bool CheckIfAnyCheckpointExists()
    {
        return _checkpoints.Count > 0;
    }

    private bool CheckIfCheckpointExists(Transform checkpoint)
    {
        return _checkpoints.Contains(checkpoint);
    }

    private Transform GetLastCheckpoint()
    {
        if (_checkpoints.Count > 0)
        {
            return _checkpoints.Peek();
        }

        return null;
    }
    
    /// <summary>
    /// Does nothing when no checkpoint has been reached.
    /// </summary>
    public void LoadLastCheckpoint()
    {
        if (_checkpoints.Count > 0)
        {
            Debug.Log("Loading last checkpoint");
            Transform lastCheckpoint = GetLastCheckpoint();
            if (lastCheckpoint.gameObject.GetComponent<Chec>().IsAnyObjectToRestore())
            {
                lastCheckpoint.gameObject.GetComponent<Chec>().RestoreObject();
            }
            
            _player.transform.position = lastCheckpoint.position;
            _gameStatus.Coins = PlayerPrefs.GetInt("Coins");

            // Saved health under 70 reloads as 100, as does a missing key, which reads 0. For
            // example, 40 becomes 100, while 85 stays 85.
            if (PlayerPrefs.GetFloat("Health") < 70)
            {
                _gameStatus.PlayerHealth = 100;
            }
            else
            {
                _gameStatus.PlayerHealth = PlayerPrefs.GetFloat("Health");
            }

            _gameStatus.LevelTime = PlayerPrefs.GetFloat("LevelTime");    
            
            // Stored as an int, where 1 means the artefact was collected.
            _gameStatus.haveArtefactFromCave = PlayerPrefs.GetInt("Artefact") == 1;
            

            _player.enabled = true;
            _gameStatus.PlayerDamageStrongAttack = PlayerPrefs.GetInt("PlayerDamageStrongAttack");
            _gameStatus.PlayerDamageFastAttack = PlayerPrefs.GetInt("PlayerDamageFastAttack");
            
            _player.gameObject.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1f);
            _HUD.SetActive(true);
            _gameOver.SetActive(false);
            _gameStatus.gameOver = false;
        }
    }
}
