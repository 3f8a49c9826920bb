/*
 * Starts the scene by playing the transition animator's "FadeOut" state, then offers public steps
 * that switch on the game-over dialog, the game-over canvas with its end sound, and the intro
 * canvas, or load the "MainMenu" scene. Escape does nothing until AllowBackToMainMenu runs,
 * because that call sets the flag Update checks and also stores "MainMenu" as the GameStatus scene
 * and saves it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class OnSceneLoad : MonoBehaviour
{
    [SerializeField] private Animator transition;
    [SerializeField] private GameObject gameOverDialog;
    [SerializeField] private GameObject gameOverCanvas;
    [SerializeField] private GameObject introCanvas;
    [SerializeField] private AudioClip gameEndSound;
    [SerializeField] private AudioSource audioSource;

    private bool _allowBackToMainMenu;

    void Start()
    {
        transition.Play("FadeOut");
    }

    // This method is called from an animation event, to, after the animation is played, stop the animator
    public void StopAnimation()
    {
        transition.enabled = false;
    }

    public void ShowGameOverDialog()
    {
        gameOverDialog.SetActive(true);
    }

    public void EnableGameOverCanvas()
    {
        gameOverCanvas.SetActive(true);
        audioSource.clip = gameEndSound;
        audioSource.Play();
    }

    public void EnableIntroCanvas()
    {
        introCanvas.SetActive(true);
    }

    public void LoadMainMenu()
    {
        SceneManager.LoadScene("MainMenu");
    }

    public void AllowBackToMainMenu()
    {
        _allowBackToMainMenu = true;
        // The save writes whatever CurrentScene holds, so the assignment has to come before it;
        // both lines look up the GameStatus object by name.
        GameObject.Find("GameStatus").GetComponent<GameStatus>().CurrentScene = "MainMenu";
        GameObject.Find("GameStatus").GetComponent<GameStatus>().SaveCurrentScene();
    }

    void Update()
    {
        if (_allowBackToMainMenu && Input.GetKeyDown(KeyCode.Escape))
        {
            LoadMainMenu();
        }
    }
}
