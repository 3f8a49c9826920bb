/*
 * Fades a world-space text and its shadow in while the player is inside this object's trigger, and
 * out after they leave. Update eases both alphas toward 1 or 0 each frame, depending on the flag
 * the trigger callbacks set.
 */
using TMPro;
using UnityEngine;

public class DynamicShowBasedOnTrigger : MonoBehaviour
{
    [SerializeField] private TextMeshPro text;
    [SerializeField] private TextMeshPro textShadow;
    /// <summary>
    /// Fraction of the remaining gap closed each frame: fading from 1 toward 0 gives 0.79, then
    /// about 0.62. Because the step is per frame, the fade runs faster at higher frame rates.
    /// </summary>
    private float _fadeSpeed = 0.21f;

    private bool _fadeIn;

    private void Awake()
    {
        // Starts fully visible, so the text fades out over the first frames unless the player is
        // already inside.
        text.alpha = 1f;
        textShadow.alpha = 1f;
    }

    private void Update()
    {
        if (!_fadeIn)
        {
            text.alpha = Mathf.Lerp(text.alpha, 0f, _fadeSpeed);
            textShadow.alpha = Mathf.Lerp(textShadow.alpha, 0f, _fadeSpeed);
        }
        else
        {
            text.alpha = Mathf.Lerp(text.alpha, 1f, _fadeSpeed);
            textShadow.alpha = Mathf.Lerp(textShadow.alpha, 1f, _fadeSpeed);
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            _fadeIn = true;
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            _fadeIn = false;
        }
    }
}
