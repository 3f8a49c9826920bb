/*
 * Runs an E-key interaction when the player stands in this trigger. Every linked Interactable must
 * first pass CanInteract; then each gets OnInteract, the sprite toggles and a half-second cooldown
 * starts. A refused check shows its message for two seconds and stops before any target is
 * triggered. Single-use handlers ignore input after their first success.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class InteractionHandler : MonoBehaviour
{
    [SerializeField] private TextMeshPro interactionFailedText;

    [SerializeField] private List<GameObject> interactableGameObjects;

    private List<Interactable> targets = new List<Interactable>();

    [Header("Sprite")] 
    [SerializeField] private Sprite enabledSprite;
    [SerializeField] private Sprite disabledSprite;
    [SerializeField] private bool isEnabled;
    [SerializeField] private bool singleUseOnly;
    [SerializeField] private GameObject checkPoint;

    private bool _interacted;
    private const float INTERACTION_COOLDOWN = 0.5f;
    private float _interactionCooldown;
    private bool _inArea;
    private SpriteRenderer _spriteRenderer;

    void Awake()
    {
        if (interactionFailedText)
        {
            interactionFailedText.alpha = 0;
        }

        _spriteRenderer = GetComponent<SpriteRenderer>();
        UpdateSprite();
        
        foreach (GameObject o in interactableGameObjects)
        {
            targets.Add(o.GetComponent<Interactable>());
        }
    }

    void Update()
    {
        // A single-use handler stops here after one successful interaction, so its cooldown no
        // longer counts down.
        if (_interacted && singleUseOnly)
        {
            return;
        }

        _interactionCooldown -= Time.deltaTime;
        if (_inArea && Input.GetKeyDown(KeyCode.E))
        {
            if (_interactionCooldown <= 0)
            {
                // This is switched on before the checks run, so even a refused attempt activates
                // the checkpoint object.
                checkPoint.SetActive(true);
                // Every target is checked before any is triggered, so one refusal leaves all
                // targets untouched; the cooldown is not reset on refusal.
                foreach (Interactable i in targets)
                {
                    var (success, resultMessage) = i.CanInteract();
                    if (!success)
                    {
                        if (interactionFailedText)
                        {
                            interactionFailedText.text = resultMessage;
                            interactionFailedText.alpha = 1;
                            Invoke(nameof(HideFailedText), 2);
                        }
                        return;
                    }
                }
                
                foreach (Interactable i in targets)
                {
                    i.OnInteract();
                }

                _interacted = true;
                _interactionCooldown = INTERACTION_COOLDOWN;

                isEnabled = !isEnabled;
                UpdateSprite();
            }
        }
    }

    void HideFailedText()
    {
        interactionFailedText.alpha = 0;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Matches the collider by object name, not by tag.
        if (collision.name == "Player")
        {
            _inArea = true;
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.name == "Player")
        {
            _inArea = false;
        }
    }

    void UpdateSprite()
    {
        if (isEnabled)
        {
            _spriteRenderer.sprite = enabledSprite;
            return;
        }

        _spriteRenderer.sprite = disabledSprite;
    }
}
