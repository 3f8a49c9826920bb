/*
 * Caches the GameStatus on its own object, the tagged player's controller and the object named HUD
 * at start. Beside it sit two small value types: Key holds an ID, and Checkpoint pairs a number
 * with a transform.
 */
using UnityEngine;

public class GameSaver : MonoBehaviour
{
    private GameStatus _gameStatus;
    private PlayerController _player;
    private GameObject _HUD;
    
    void Start()
    {
        _gameStatus = GetComponent<GameStatus>();
        _player = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerController>();
        _HUD = GameObject.Find("HUD");
    }
}

public struct Key
{
    public int ID;

    public Key(int keyId)
    {
        ID = keyId;
    }
}

/// <summary>
/// Serializable so Unity can show and store checkpoint fields in the inspector.
/// </summary>
[System.Serializable]
public struct Checkpoint
{
    public int number;
    public Transform transform;

    public Checkpoint(int number, Transform transform)
    {
        this.number = number;
        this.transform = transform;
    }
}
