/*
 * Handles options-menu buttons for volume, difficulty and quality; each redraws its label and
 * pushes the change into GameStatus and PlayerPrefs. UpdateDataInMenuOptions loads _gameLevel and
 * the volume from GameStatus, so it should run before the other buttons are used.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class InGameMenuButtonsCallbacks : MonoBehaviour
{
    private int _gameLevel;
    private float _gameSoundVolume = 1f;
    private GameStatus _gameStatus;
    [SerializeField] private GameObject text;
    [SerializeField] private GameObject volumeText;
    
    // Start is called before the first frame update
    void Start()
    {
        _gameStatus = GameObject.Find("GameStatus").GetComponent<GameStatus>();
    }
    
    public void ChangeVolume(GameObject text)
    {
        // Volume cycles in 0.05 steps and wraps to silence, e.g. 1.0 becomes 1.05, which resets to
        // 0.
        _gameSoundVolume += 0.05f;
        if (_gameSoundVolume >= 1.05f)
        {
            _gameSoundVolume = 0;
        }
        _gameStatus.GameSoundVolume = _gameSoundVolume;
        _gameStatus.SaveOptionsData();
        AudioListener.volume = _gameSoundVolume;
        volumeText.GetComponent<TextMeshProUGUI>().text = ((int)(_gameSoundVolume * 100)).ToString() + "%";
    }

    public void ChangeGameLevel(GameObject text)
    { 
        string[] gameMode = new string[] { "Easy mode", "Normal mode", "Hard mode" };
        // Difficulty only rises: at 2 (Hard mode), further presses just redraw the label without
        // wrapping.
        if (_gameLevel < 2)
        {
            _gameLevel++;
            _gameStatus.GameMode = (uint)_gameLevel;
            _gameStatus.SetGameModeData((uint)_gameLevel);
            _gameStatus.SaveOptionsData();
        }
        text.GetComponent<TextMeshProUGUI>().text = gameMode[_gameLevel];
    }

    public void ChangeQuality(GameObject text)
    {
        // Assumes six quality levels (0 to 5): a press at the last one wraps back to 0.
        if(QualitySettings.GetQualityLevel() == 5) {
            QualitySettings.SetQualityLevel(0);
        } else {
            QualitySettings.IncreaseLevel();
        }
        text.GetComponent<TextMeshProUGUI>().text = QualitySettings.names[QualitySettings.GetQualityLevel()];
    }

    public void UpdateDataInMenuOptions()
    {
        // Cast to index the name array, which holds only modes 0 to 2.
        _gameLevel = (int)_gameStatus.GameMode;
        string[] gameMode = new string[] { "Easy mode", "Normal mode", "Hard mode" };
        text.GetComponent<TextMeshProUGUI>().text = gameMode[_gameLevel];
        _gameSoundVolume = _gameStatus.GameSoundVolume;
        volumeText.GetComponent<TextMeshProUGUI>().text = ((int)(_gameSoundVolume * 100)).ToString() + "%";
    }
}
