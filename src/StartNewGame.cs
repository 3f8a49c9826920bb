/*
 * Writes the chosen difficulty into GameStatus.GameMode as 0, 1 or 2, and resets it to 0 when this
 * object starts, so 0 is the default.
 */
using UnityEngine;

public class StartNewGame : MonoBehaviour
{
    GameStatus _gameStatus;

    private void Start()
    {
        _gameStatus = GameObject.Find("GameStatus").GetComponent<GameStatus>();
        _gameStatus.GameMode = 0;
    }

    public void SetEasyMode()
    {
        _gameStatus.GameMode = 0;
    }

    public void SetNormalMode()
    {
        _gameStatus.GameMode = 1;
    }

    public void SetHardMode()
    {
        _gameStatus.GameMode = 2;
    }
}
