using System.Collections.Generic;
using UnityEngine;

public class Dialogue : MonoBehaviour
{
    [SerializeField] private DialogueSystem dialogueSystem;
    [SerializeField] private List<string> dialogue;
    [SerializeField] private GameObject portal;
    [SerializeField] private bool dialogueEndsLevel;

    [SerializeField] private bool autoStartDialogue;

    [SerializeField] private bool playOnce;
    private bool _played;

    private bool _playerInRange;
    [SerializeField] private bool autoHideDialogue;
    private PlayerController _player;

    private void Start()
    {
        _player = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerController>();
    }

    private void Update()
    {
        if (playOnce && _played)
        {
            return;
        }

        // With autoStartDialogue the check runs every frame, so the dialogue opens as soon as the
        // player enters range, once for each time they enter.
        if (Input.GetKeyDown(KeyCode.E) || (autoStartDialogue && !_played))
        {
            if (!dialogueSystem.IsDialogueActive && _playerInRange)
            {
                _player.StopMovingAnimation();
                // The list is appended, so lines still queued in the system from elsewhere play
                // first.
                dialogueSystem.AddDialogue(dialogue);
                dialogueSystem.StartDialogue(autoHideDialogue);
                if (dialogueEndsLevel)
                {
                    portal.SetActive(true);
                }
                // With playOnce this blocks all replays; otherwise it holds auto start back until
                // the player leaves, and pressing E again re-queues the same lines.
                _played = true;
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            _playerInRange = true;
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            _playerInRange = false;
            _played = _played && playOnce;
        }
    }
}
