/*
 * Main-menu buttons: quit, reload the current scene, open the menu, or start a new game, which
 * stores the chosen difficulty through GameStatus before loading firstLevel.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenuButtonCallbacks : MonoBehaviour
{
    [SerializeField] private string firstLevel = "Level1";

    public void QuitGame()
    {
        Application.Quit();
    }

    /// <summary>
    /// mode must be a numeric string such as "1"; uint.Parse throws otherwise.
    /// </summary>
    public void StartNewGame(string mode)
    {
        GameStatus gameStatus = GameObject.Find("GameStatus").GetComponent<GameStatus>();
        gameStatus.GameMode = uint.Parse(mode);
        gameStatus.SaveNewGameData();
        LoadFirstScene();
    }

    public void LoadScene()
    {
       SceneManager.LoadScene(SceneManager.GetActiveScene().name); 
    }
    
    public void OpenMainMenu()
    {
        SceneManager.LoadScene("MainMenu");
    }
    

    public void LoadFirstScene()
    {
        SceneManager.LoadScene(firstLevel);
    }
}
