/*
 * Runs a typed-out dialogue box fed from a queue of lines. Callers append lines with AddDialogue,
 * then StartDialogue pauses the game, stops the player, hides the HUD, lowers the camera and
 * starts typing the first queued line. A coroutine reveals each line one character at a time.
 * While no line is typing, Space shows the next line, or calls StopDialogue once the queue is
 * empty. StopDialogue undoes the HUD, camera, movement, pause and canvas changes but leaves any
 * unshown lines queued, so the next StartDialogue shows them first.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

public class DialogueSystem : MonoBehaviour
{
    /// <summary>
    /// First-in, first-out queue of lines still to show: AddDialogue appends to the end and PopText
    /// takes from the front.
    /// </summary>
    private readonly List<string> _textToDisplay = new();

    private bool _isDialogueActive;
    private bool _isDisplayingText;
    private bool _isWaitingForNextText;
    private int _maxNumberOfCharsInDisplay = 66;
    private Canvas _dialogueCanvas;
    private TextMeshProUGUI _dialogueTextDisplay;
    private PlayerController _player;
    private bool _skipDialogue;

    private CameraController _cameraController;
    [SerializeField] private GameObject HUD;

    /// <summary>
    /// Delay per revealed character, so a 50-character line takes about one second to type out.
    /// </summary>
    private float _timeBetweenCharacters = 0.02f;
    private AudioSource _audioSource;
    private bool _autoHideDialogue;
    private GameStatus _gameStatus;

    public bool IsDisplayingText => _isDisplayingText;
    public bool IsDialogueActive => _isDialogueActive;

    // Start is called before the first frame update
    private void Start()
    {
        _dialogueCanvas = GetComponent<Canvas>();
        _dialogueCanvas.enabled = false;
        _dialogueTextDisplay = GetComponentInChildren<TextMeshProUGUI>();
        _player = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerController>();
        _cameraController = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<CameraController>();
        _audioSource = GetComponent<AudioSource>();
        
        _gameStatus = GameObject.FindGameObjectWithTag("GameStatus").GetComponent<GameStatus>();
    }

    // Update is called once per frame
    private void Update()
    {
        if (_isDialogueActive)
        {
            // Set again every frame while the dialogue is active, so anything that re-enables
            // movement or the HUD mid-dialogue is overridden on the next frame.
            _player.canMove = false;
            HUD.SetActive(false);

            // Space does nothing while a line is still typing, so the player cannot skip ahead
            // mid-line.
            if (!_isDisplayingText && Input.GetKeyDown(KeyCode.Space) && !_isWaitingForNextText)
            {
                // Space after the last line closes the dialogue instead of showing an empty line.
                if (_textToDisplay.Count == 0)
                {
                    StopDialogue();
                    return;
                }

                // Restarts the typing sound; the coroutine stops it when the line is fully shown.
                _audioSource.Play();
                DisplayTextCharacterByCharacter(PopText());
            }
        }
    }

    private IEnumerator WaitForNextText()
    {
        _isWaitingForNextText = true;
        yield return new WaitForSeconds(0.42f);
        _isWaitingForNextText = false;
    }

    public void AddDialogue(List<string> dialogue)
    {
        foreach (var text in dialogue)
        {
            AddText(text);
        }
    }

    private void AddText(string text)
    {
        _textToDisplay.Add(text);
    }

    private string PopText()
    {
        // First() throws on an empty list, so both callers check the count before calling this.
        var text = _textToDisplay.First();
        _textToDisplay.RemoveAt(0);
        return text;
    }

    public void StartDialogue(bool autoHideDialogue = false)
    {
        HUD.SetActive(false);
        _cameraController.MoveCameraDown(offsetY:3f);
        _isDialogueActive = true;
        _player.canMove = false;
        _gameStatus.gamePaused = true;
        _dialogueCanvas.enabled = true;
        _autoHideDialogue = autoHideDialogue;
        _audioSource.Play();

        // With an empty queue no new line is typed, and the next Space press closes the dialogue
        // through Update.
        if (_textToDisplay.Count > 0)
        {
            DisplayTextCharacterByCharacter(PopText());
        }
    }

    private void DisplayTextCharacterByCharacter(string text)
    {
        StartCoroutine(DisplayTextCharacterByCharacterCoroutine(text));
    }

    private IEnumerator DisplayTextCharacterByCharacterCoroutine(string text)
    {
        _isDisplayingText = true;
        // Clears the previous line before typing the new one.
        _dialogueTextDisplay.text = "";

        foreach (var c in text)
        {
            _dialogueTextDisplay.text += c;
            yield return new WaitForSeconds(_timeBetweenCharacters);
        }

        _isDisplayingText = false;
        _audioSource.Stop();

        // With auto hide the dialogue closes as soon as the first line finishes, leaving any
        // further lines queued.
        if (_autoHideDialogue)
        {
            StopDialogue();
        }
    }

    public void StopDialogue()
    {
        HUD.SetActive(true);
        _isDialogueActive = false;
        _cameraController.RestoreDefaultPosition();
        _player.canMove = true;
        _gameStatus.gamePaused = false;
        _dialogueCanvas.enabled = false;
    }
}
