/*
 * Holds the run's player state (health, coins, keys, attack damage, level timer, difficulty and
 * checkpoint) and mirrors it to HUD text. Start finds the Player and HUD objects by name and loads
 * the new-game values that SaveNewGameData wrote to PlayerPrefs under keys ending in 0. Update
 * then counts the timer down on each unpaused frame. Health changes made through the PlayerHealth
 * setter flash the HUD, play the hit sound and, at zero or below, run ShowGameOver. The difficulty
 * methods write both the live fields and PlayerPrefs, so a later LoadNewGameData picks the values
 * up.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameStatus : MonoBehaviour
{
    // Health, coins updates, UI updates
    [SerializeField] private Checkpoint _currentCheckpoint;
    [SerializeField] private TextMeshProUGUI _coinsTextReference;
    [SerializeField] private TextMeshProUGUI _healthTextReference;
    [SerializeField] private TextMeshProUGUI _timeTextReference;
    [SerializeField] private GameObject GameOver;

    private PlayerController _player;
    private GameObject _playerObject;
    private GameObject _HUD;
    
    /// <summary>
    /// Seconds left in the level; Start sets 100, LoadNewGameData then replaces it with the saved
    /// LevelTime0, and UpdateTimeInHUD subtracts frame time from it.
    /// </summary>
    private float _levelTime = 100;
    private float _gameSoundVolume = 1f;
    [SerializeField] private AudioSource hitSound;

    public bool gamePaused = false;
    public bool gameOver = false;
    public bool playerInCave = false;
    
    // Items list
    List<Key> _keys = new List<Key>();
    private int _coins = 0;
    //Artefact of cave
    public bool haveArtefactFromCave = false;
    /// <summary>
    /// HealPlayer raises this only up to MAX_HEALTH (350); assign through PlayerHealth, not the
    /// field, so the HUD, sound and game-over checks run.
    /// </summary>
    private float _playerHealth = 100f;
    private int _playerDamageStrongAttack = 50;
    private int _playerDamageFastAttack = 25;
    private string _currentScene = "Level1";
    public bool _newGame = false;

    private const float MAX_HEALTH = 350f;

    /// <summary>
    /// Difficulty index: 0, 1 and 2 pick the damage and time values in SaveNewGameData,
    /// SetGameModeData and GetLevelTimeBasedOnSceneAndMode, and the menu labels them Easy, Normal
    /// and Hard; other values match no case there.
    /// </summary>
    private uint _gameMode = 0;
    private bool _gameEnded = false;

    public float GameSoundVolume
    {
        set => _gameSoundVolume = value;
        get => _gameSoundVolume;
    }

    public float LevelTime
    {
        set => _levelTime = value;
        get => _levelTime;
    }

    public int Coins
    {
        set
        {
            _coins = value;
            UpdateCoinsInHUD();
            if (_coinsTextReference != null)
            {
                StartCoroutine(ChangeFontColor(_coinsTextReference, Color.yellow, 0.5f));
            }

        }
        get => _coins;
    }

    public float PlayerHealth
    {
        set
        {
            // PlayerHealth still reads the value from before this assignment, so the health held
            // before the change is what gets stored under "Health".
            if (value <= 0)
            {
                PlayerPrefs.SetFloat("Health", PlayerHealth);
            }
            // This compares against the old value, so it must come before the assignment; only a
            // drop from positive health plays the hit sound and flashes red, e.g. 40 to 15 does,
            // while 0 to -1000 does not.
            if (value < _playerHealth && _playerHealth > 0)
            {
                hitSound.Play();
                if (_healthTextReference != null)
                {
                    StartCoroutine(ChangeFontColor(_healthTextReference, Color.red, 0.5f));
                }
            }
            _playerHealth = value;
            if (_healthTextReference != null)
            {
                UpdateHealthInHUD();
            }
            // HitPlayer clamps at 0, but the timer path can push health below zero, so the check
            // is zero or less.
            if (_playerHealth <= 0)
            {
                ShowGameOver();
            }
        }
        get => _playerHealth;
    }

    public int PlayerDamageStrongAttack
    {
        set => _playerDamageStrongAttack = value;
        get => _playerDamageStrongAttack;
    }

    public int PlayerDamageFastAttack
    {
        set => _playerDamageFastAttack = value;
        get => _playerDamageFastAttack;
    }

    public uint GameMode
    {
        set => _gameMode = value;
        get => _gameMode;
    }

    public string CurrentScene
    {
        set => _currentScene = value;
        get => _currentScene;
    }

    public bool GameEnded
    {
        set => _gameEnded = value;
        get => _gameEnded;
    }

    /// <summary>
    /// Sets the colour, waits, then resets it to white; WaitForSeconds runs on scaled time, so
    /// while Time.timeScale is 0 the colour stays until time resumes.
    /// </summary>
    IEnumerator ChangeFontColor(TextMeshProUGUI text, Color color, float time)
    {
        text.color = color;
        yield return new WaitForSeconds(time);
        text.color = Color.white;
    }
    
    // Start is called before the first frame update
    void Start()
    {
       LevelTime = 100f;
       // The Player and HUD lookups go by object name; if either object is absent its field stays
       // null.
       if (GameObject.Find("Player") != null)
       {
           _player = GameObject.Find("Player").GetComponent<PlayerController>();
           _playerObject = GameObject.Find("Player");
       }

       if (GameObject.Find("HUD") != null)
       {
           _HUD = GameObject.Find("HUD");
       }
       // Loading comes before the HUD is drawn so the saved values show; PlayerPrefs returns 0 for
       // a missing key, so without saved new-game data health loads as 0 and the setter runs
       // ShowGameOver.
       LoadNewGameData();
       UpdateCoinsInHUD();
       UpdateHealthInHUD();
       // Hides and locks the cursor and caps rendering at 60 fps; vSync is turned off because
       // targetFrameRate is ignored while vSyncCount is set.
       Cursor.lockState = CursorLockMode.Locked;
       Cursor.visible = false;
        
       QualitySettings.vSyncCount = 0;
       Application.targetFrameRate = 60;
    }

    // Update is called once per frame
    void Update()
    {
        UpdateTimeInHUD();
    }
    
    void UpdateCoinsInHUD()
    {
        if (_coinsTextReference != null)
        {
            _coinsTextReference.text = Coins.ToString();
        }
    }

    void UpdateTimeInHUD()
    {
        // While gamePaused is true the timer neither counts down nor redraws.
        if (!gamePaused)
        {
            LevelTime -= Time.deltaTime;
            // Running out of time removes 1000 health, which is more than MAX_HEALTH; ShowGameOver
            // then hides the HUD, so later frames skip this branch.
            if (LevelTime <= 0 && _HUD != null && _HUD.activeSelf)
            {
                PlayerHealth -= 1000f;
            }

            if (_timeTextReference != null)
            {
                // Formats the remaining seconds as minutes and seconds, e.g. 125.4 becomes 02:05.
                _timeTextReference.text = TimeSpan.FromSeconds(_levelTime).ToString(@"mm\:ss");
            }
        }
    }

    void UpdateHealthInHUD()
    {
        if (_healthTextReference != null)
        {
            _healthTextReference.text = PlayerHealth.ToString();
        }
    }

    public bool HasKey(int keyId)
    {
        // Matches by ID, so a key added twice still counts as one here.
        return _keys.Exists(key => key.ID == keyId);
    }

    public void AddKey(int keyId)
    {
        // No duplicate check: adding the same ID again appends another entry.
        _keys.Add(new Key(keyId));
        Debug.Log("GameStatus:: Adding Key " + keyId);
    }

    public void HealPlayer(float health)
    {
        // Capped at MAX_HEALTH, e.g. 340 healed by 20 gives 350, not 360.
        PlayerHealth = Math.Min(PlayerHealth + health, MAX_HEALTH);
        Debug.Log("Added health: " + health);
    }

    public void HitPlayer(float damage)
    {
        // Floored at 0, e.g. 30 health hit for 50 gives 0, which makes the setter run
        // ShowGameOver.
        PlayerHealth = Math.Max(PlayerHealth - damage, 0);
    }

    public void SetCheckpoint(Transform checkpoint, int checkpointNumber)
    {
        // Checkpoints only advance: number 3 replaces a current 2, while reaching checkpoint 1
        // again leaves 2 in place.
        if (checkpointNumber > _currentCheckpoint.number)
        {
            Debug.Log("Setting checkpoint " + checkpointNumber);
            _currentCheckpoint = new Checkpoint(checkpointNumber, checkpoint);
        }
    }

    public Transform GetCurrentCheckpoint()
    {
        return _currentCheckpoint.transform;
    }

    void ShowGameOver()
    {
        // Writes progress under keys without the 0 suffix; LoadNewGameData reads only the suffixed
        // keys.
        PlayerPrefs.SetInt("Coins", Coins);
        PlayerPrefs.SetInt("Artefact", haveArtefactFromCave ? 1 : 0);
        PlayerPrefs.SetInt("PlayerDamageStrongAttack", PlayerDamageStrongAttack);
        PlayerPrefs.SetInt("PlayerDamageFastAttack", PlayerDamageFastAttack);
        gameOver = true;
        _HUD.SetActive(false);
        if (_player != null)
            _player.enabled = false;
        StartCoroutine(KillPlayer());
    }

    IEnumerator KillPlayer()
    {
        // A zero wait moves the rest of the work out of the setter call and into the coroutine's
        // next step.
        yield return new WaitForSeconds(0f);
        if (_playerObject != null)
        {
            // A fully transparent colour hides the player sprite without destroying the object.
            _playerObject.GetComponent<SpriteRenderer>().color = new Color(0,0,0,0);
        }
        GameOver.SetActive(true);
    }

    public void SaveGame()
    {
    }

    public void SaveOptionsData()
    {
        PlayerPrefs.SetFloat("GameSoundVolume", GameSoundVolume);
        // Stored as int because PlayerPrefs has no unsigned type; LoadNewGameData casts it back to
        // uint.
        PlayerPrefs.SetInt("GameMode", (int)GameMode);
    }

    public void SaveCurrentScene()
    {
        PlayerPrefs.SetString("CurrentScene", CurrentScene);
    }

    public void LoadGame()
    {
    }

    public void SaveNewGameData()
    {
        // Resets a new run's stored values; the keys ending in 0 are the ones LoadNewGameData
        // reads in the next scene's Start.
        PlayerPrefs.SetInt("Coins0", 0);
        PlayerPrefs.SetInt("Artefact0", 0);
        PlayerPrefs.SetFloat("Health0", 100);
        PlayerPrefs.SetFloat("GameSoundVolume", 1f);
        PlayerPrefs.SetInt("GameMode", (int)GameMode);
        // Higher modes store less damage and time, e.g. mode 2 stores 30 and 15 damage and 60
        // seconds; a mode outside 0 to 2 writes none of these three keys.
        switch (GameMode)
        {
            case 0:
                PlayerPrefs.SetInt("PlayerDamageStrongAttack0", 100);
                PlayerPrefs.SetInt("PlayerDamageFastAttack0", 50);
                PlayerPrefs.SetFloat("LevelTime0", 180);
                break;
            case 1:
                PlayerPrefs.SetInt("PlayerDamageStrongAttack0", 50);
                PlayerPrefs.SetInt("PlayerDamageFastAttack0", 25);
                PlayerPrefs.SetFloat("LevelTime0", 120);
                break;
            case 2:
                PlayerPrefs.SetInt("PlayerDamageStrongAttack0", 30);
                PlayerPrefs.SetInt("PlayerDamageFastAttack0", 15);
                PlayerPrefs.SetFloat("LevelTime0", 60);
                break;
        }
        // Resetting the saved scene to Level1 makes GetLevelTimeBasedOnSceneAndMode return the
        // Level1 times.
        PlayerPrefs.SetString("CurrentScene", "Level1");
    }

    public void LoadNewGameData()
    {
        // Assigning through the properties runs the Coins and PlayerHealth setters, so the HUD
        // flashes and a stored health of 0 or less ends the game.
        Coins = PlayerPrefs.GetInt("Coins0");
        haveArtefactFromCave = PlayerPrefs.GetInt("Artefact0") == 1;
        PlayerHealth = PlayerPrefs.GetFloat("Health0");
        GameSoundVolume = PlayerPrefs.GetFloat("GameSoundVolume");
        GameMode = (uint)PlayerPrefs.GetInt("GameMode");
        PlayerDamageStrongAttack = PlayerPrefs.GetInt("PlayerDamageStrongAttack0");
        PlayerDamageFastAttack = PlayerPrefs.GetInt("PlayerDamageFastAttack0");
        LevelTime = PlayerPrefs.GetFloat("LevelTime0");
    }

    public void SetGameModeData(uint mode)
    {
        // Changes the live damage at once but writes the level time only to PlayerPrefs; the
        // running LevelTime keeps counting from its current value.
        switch (mode)
        {
            case 0:
                PlayerDamageStrongAttack = 100;
                PlayerDamageFastAttack = 50;
                PlayerPrefs.SetInt("PlayerDamageStrongAttack0", 100);
                PlayerPrefs.SetInt("PlayerDamageFastAttack0", 50);
                PlayerPrefs.SetFloat("LevelTime0", GetLevelTimeBasedOnSceneAndMode(0));
                break;
            case 1:
                PlayerDamageStrongAttack = 50;
                PlayerDamageFastAttack = 25;
                PlayerPrefs.SetInt("PlayerDamageStrongAttack0", 50);
                PlayerPrefs.SetInt("PlayerDamageFastAttack0", 25);
                PlayerPrefs.SetFloat("LevelTime0", GetLevelTimeBasedOnSceneAndMode(1));
                break;
            case 2:
                PlayerDamageStrongAttack = 30;
                PlayerDamageFastAttack = 15;
                PlayerPrefs.SetInt("PlayerDamageStrongAttack0", 30);
                PlayerPrefs.SetInt("PlayerDamageFastAttack0", 15);
                PlayerPrefs.SetFloat("LevelTime0", GetLevelTimeBasedOnSceneAndMode(2));
                break;
        }
    }

    public void UpdateLevelTime0()
    {
        // Unlike SetGameModeData, this also resets the running timer.
        LevelTime = GetLevelTimeBasedOnSceneAndMode(GameMode);
        PlayerPrefs.SetFloat("LevelTime0", LevelTime);
    }

    /// <summary>
    /// Reads the scene saved in PlayerPrefs, not CurrentScene; Level1 gets the short time and any
    /// other scene the long one, e.g. mode 1 outside Level1 gives 300 seconds, and an unknown mode
    /// gives 0.
    /// </summary>
    public float GetLevelTimeBasedOnSceneAndMode(uint mode)
    {
        switch (mode)
        {
            case 0:
                if (PlayerPrefs.GetString("CurrentScene") == "Level1")
                {
                    return 180;
                }
                else
                {
                    return 360;
                }
            case 1:
                if (PlayerPrefs.GetString("CurrentScene") == "Level1")
                {
                    return 120;
                }
                else
                {
                    return 300;
                }
            case 2:
                if (PlayerPrefs.GetString("CurrentScene") == "Level1")
                {
                    return 60;
                }
                else
                {
                    return 240;
                }
            default:
                return 0;
        }
    }

    public void ContinuePreviousGame()
    {
        String savedScene = PlayerPrefs.GetString("CurrentScene");
        // GetString returns an empty string when nothing was saved, so with no save, or with
        // MainMenu saved, no scene is loaded.
        if (savedScene != "" && savedScene != "MainMenu")
        {
            SceneManager.LoadScene(savedScene);
        }
    }
}
