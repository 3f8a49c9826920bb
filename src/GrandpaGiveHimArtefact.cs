/*
 * Scripts a cutscene around handing over an artefact. Pressing E inside this trigger while
 * GameStatus reports the artefact starts the second dialogue, hides the HUD and plays the
 * ChangeGrandpa animation. The public methods and bool fields act as cues: each sets a flag, and
 * Update turns the flags into one-shot sounds or per-frame fades of music, rain volume and
 * background colours. A _blockInput flag freezes player movement and the EventSystem until
 * StopAnimation clears it. Start finds its references by object name or tag, so those objects must
 * exist in the scene.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering.Universal;


public class GrandpaGiveHimArtefact : MonoBehaviour
{
    [SerializeField] private GameObject _dialogueWithGrandpaBeforeArtefact;
    [SerializeField] private GameObject _dialogueWithGrandpaAfterArtefact;
    private GameStatus _gameStatus;
    [SerializeField] private Animator _afterGiveArtefact;
    /// <summary>
    /// Set from outside; paired with a private latch below, so a false-to-true change plays the
    /// sound once and a true-to-false change fades it.
    /// </summary>
    public bool PlaySoundHeart = false;
    public bool PlayShowBossSound = false;
    private bool _playSoundHeart = false;
    private bool _playShowBossSound = false;
    [SerializeField] private AudioSource _heartSound;
    [SerializeField] private AudioSource _showBossSound;
    [SerializeField] private AudioSource _gameMusic;
    private bool _givedArtefact = false;
    [SerializeField] private GameObject HUD;
    private bool _playerInTrigger = false;
    private GameObject _player;
    [SerializeField] private GameObject positionReference;
    private DialogueSystem _dialogueSystem;
    //ForRain
    [SerializeField] private GameObject _rain;
    [SerializeField] private AudioSource _rainSound;
    /// <summary>
    /// Target volume the rain sound fades toward after StartRain.
    /// </summary>
    [SerializeField] private float _rainVolume;
    private bool _changeRainVolume = false;
    private bool _rainVolumeChanged = false;
    //ForChangeColor
    private bool _changeBackgroundColors = false;
    private bool _backgroundColorsChanged = false;
    [SerializeField] private GameObject _background2;
    [SerializeField] private GameObject _background3;
    //Helper values to make player able to stand without any movement or button pressing
    private PlayerController _playerController;
    private bool _blockInput = false;
    private bool _inputRestored = false;
    private EventSystem _eventSystem;
    //Start dialogue with Alexa
    [SerializeField] private GameObject _dialogueWithAlexa;
    [SerializeField] private GameObject _friend;
    // Start is called before the first frame update
    void Start()
    {
        _gameStatus = GameObject.Find("GameStatus").GetComponent<GameStatus>();
        _player = GameObject.FindGameObjectWithTag("Player");
        _dialogueSystem = GameObject.Find("DialogueSystem").GetComponent<DialogueSystem>();
        _playerController = _player.GetComponent<PlayerController>();
        _eventSystem = GameObject.Find("EventSystem").GetComponent<EventSystem>();
    }

    // Update is called once per frame
    void Update()
    {
        if (_givedArtefact)
        {
            // Lerp by deltaTime*12 eases the music down each frame; at 60 fps about a fifth of the
            // remaining volume goes per frame, e.g. 1 to 0.8 to 0.64.
            _gameMusic.volume = Mathf.Lerp(_gameMusic.volume, 0, Time.deltaTime * 12);
        }
        // Runs on every E press while these conditions hold, so the dialogue and animation restart
        // each time.
        if(Input.GetKeyDown(KeyCode.E) && _gameStatus.haveArtefactFromCave && _playerInTrigger)
        {
            _dialogueWithGrandpaAfterArtefact.SetActive(true);
            HUD.SetActive(false);
            _afterGiveArtefact.Play("ChangeGrandpa");
            _givedArtefact = true;
        }

        if (PlaySoundHeart && !_playSoundHeart)
        {
            _playSoundHeart = true;
            _heartSound.Play();
        }

        // The latch stays true, so once PlaySoundHeart goes false the heart volume keeps fading
        // every frame without playback being stopped.
        if (!PlaySoundHeart && _playSoundHeart)
        {
            _heartSound.volume = Mathf.Lerp(_heartSound.volume, 0, Time.deltaTime);
        }

        if (PlayShowBossSound && !_playShowBossSound)
        {
            _playShowBossSound = true;
            _showBossSound.Play();
        }

        if (_changeBackgroundColors && !_backgroundColorsChanged)
        {
            // The fade ends when background3's own red channel counts as equal to its 0.71 target;
            // until then every frame moves each colour a deltaTime fraction closer.
            if (Mathf.Approximately(_background3.GetComponent<SpriteRenderer>().color.r, 0.71f))
            {
                _backgroundColorsChanged = true;
            }
            //Change background2 color
            _background2.GetComponent<SpriteRenderer>().color = Color.Lerp(_background2.GetComponent<SpriteRenderer>().color,
                new Color(0.51f, 0.51f, 0.51f, 1f), Time.deltaTime);
            // These indices assume at least two child renderers. GetComponentsInChildren also
            // returns the parent's own renderer at index 0, so the children start at index 1.
            _background2.GetComponentsInChildren<SpriteRenderer>()[1].color = Color.Lerp(_background2.GetComponentsInChildren<SpriteRenderer>()[1].color,
                new Color(0.51f, 0.51f, 0.51f, 1f), Time.deltaTime);
            _background2.GetComponentsInChildren<SpriteRenderer>()[2].color = Color.Lerp(_background2.GetComponentsInChildren<SpriteRenderer>()[2].color,
                new Color(0.51f, 0.51f, 0.51f, 1f), Time.deltaTime);
            //Change background3 color
            _background3.GetComponent<SpriteRenderer>().color = Color.Lerp(_background3.GetComponent<SpriteRenderer>().color,
                new Color(0.71f, 0.71f, 0.71f, 1f), Time.deltaTime);
            _background3.GetComponentsInChildren<SpriteRenderer>()[1].color = Color.Lerp(_background3.GetComponentsInChildren<SpriteRenderer>()[1].color,
                new Color(0.71f, 0.71f, 0.71f, 1f), Time.deltaTime);
            _background3.GetComponentsInChildren<SpriteRenderer>()[2].color = Color.Lerp(_background3.GetComponentsInChildren<SpriteRenderer>()[2].color,
                new Color(0.71f, 0.71f, 0.71f, 1f), Time.deltaTime);
        }

        if (_changeRainVolume && !_rainVolumeChanged)
        {
            _rainSound.volume = Mathf.Lerp(_rainSound.volume, _rainVolume, Time.deltaTime);
            // The rain fade ends only when the volume counts as equal to _rainVolume under
            // Mathf.Approximately.
            if (Mathf.Approximately(_rainSound.volume, _rainVolume))
            {
                _rainVolumeChanged = true;
            }
        }

        // While blocked, this is re-applied every frame so nothing else can re-enable movement;
        // _inputRestored makes the unblocked branch run once instead of forcing canMove on every
        // frame.
        if (_blockInput)
        {
            _playerController.canMove = false;
            _inputRestored = false;
            _eventSystem.enabled = false;
        }
        else
        {
            if (!_blockInput && !_inputRestored)
            {
                _playerController.canMove = true;
                _inputRestored = true;
                _eventSystem.enabled = true;
                _blockInput = false;
            }
        }
    }

    public void FlipAlexa()
    {
        _friend.GetComponent<AutoRotateToPlayer>().enabled = true;
    }

    public void MovePlayerToNextArea()
    {
        // Teleports the player to the reference object's position and keeps the HUD hidden.
        _player.transform.position = positionReference.transform.position;
        HUD.SetActive(false);
    }

    public void StopAnimation()
    {
        _afterGiveArtefact.Play("Idle");
        // Clearing the flag lets the next Update restore movement and the EventSystem.
        _blockInput = false;
        _eventSystem.enabled = true;
    }

    public void StopDialogue()
    {
        _dialogueSystem.StopDialogue();
        HUD.SetActive(false);
    }

    public void StartRain()
    {
        _rain.SetActive(true);
        _changeRainVolume = true;
        _rain.GetComponent<ParticleSystem>().Play();
    }

    public void ChangeBackgroundColors()
    {
        _changeBackgroundColors = true;
        // Starting the colour change also blocks input until StopAnimation runs.
        _blockInput = true;
        _eventSystem.enabled = false;
    }

    public void StartDialogueWithAlexa()
    {
        _dialogueWithAlexa.SetActive(true);
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        // With the artefact held, entering the trigger turns the first dialogue off.
        if (other.CompareTag("Player") && _gameStatus.haveArtefactFromCave)
        {
            _dialogueWithGrandpaBeforeArtefact.SetActive(false);
        }

        if (other.CompareTag("Player"))
        {
            _playerInTrigger = true;
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            _playerInTrigger = false;
        }
    }
}
