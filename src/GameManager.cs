/*
 * Opens the pause menu on Escape unless the game is over. It activates the menu's parent object,
 * plays the open animation and sets the shared paused flag. ResumeGame plays the close animation
 * and clears the flag.
 */
using UnityEngine;

public class GameManager : MonoBehaviour
{
    [SerializeField] private Animator menuAnimator;

    private GameStatus _gameStatus;

    // Start is called before the first frame update
    private void Start()
    {
        _gameStatus = GameObject.Find("GameStatus").GetComponent<GameStatus>();
    }

    // Update is called once per frame
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && !_gameStatus.gameOver)
        {
            PauseGame();
        }
    }

    public void ResumeGame()
    {
        menuAnimator.Play("CloseMenuAnim");
        _gameStatus.gamePaused = false;
    }

    private void PauseGame()
    {
        // The parent is activated first so the animator can play the opening animation.
        menuAnimator.transform.parent.gameObject.SetActive(true);
        menuAnimator.Play("OpenMenuAnim");
        _gameStatus.gamePaused = true;
    }
}
