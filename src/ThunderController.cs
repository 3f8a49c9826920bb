/*
 * Flashes lightning by pushing a global Light2D toward lightningIntensity and then back to its
 * starting level, playing a random thunder clip when the flash peaks. Strikes are scheduled once
 * in Start: the first after 3 seconds, then repeating at a fixed interval of 8 to 14 seconds
 * chosen once.
 */
using UnityEngine;
using UnityEngine.Rendering.Universal;

public class ThunderController : MonoBehaviour
{
    [SerializeField] private float lightningIntensity = 3f;
    [SerializeField] private Light2D globalLight;
    [SerializeField] private AudioClip[] thunderSounds;

    private bool _isLightning = false;
    private float _startIntensity = 0f;
    private AudioSource _lightningSound;
    private float _durationOfLightning = 0f;

    private void Start()
    {
        _startIntensity = globalLight.intensity;
        _lightningSound = GetComponent<AudioSource>();

        StartThunder();
    }

    private void Update()
    {
        if(_isLightning)
        {
            globalLight.intensity = Mathf.Lerp(globalLight.intensity, lightningIntensity, Time.deltaTime * 21);

            // Lerp never overshoots, so the flash ends once it is within 0.1 of the peak. With t =
            // deltaTime*21 at 60 fps, about 35% of the gap closes each frame.
            if(lightningIntensity - globalLight.intensity < 0.1f)
            {
                _isLightning = false;
                PlayThunderSound();
            }
        }
        else
        {
            globalLight.intensity = Mathf.Lerp(globalLight.intensity, _startIntensity, Time.deltaTime * 21);
        }
    }

    void StartThunder()
    {
        // The repeat interval is drawn once and stays fixed for this component's lifetime.
        InvokeRepeating("LightningStrike", 3, Random.Range(8, 15));
    }

    void LightningStrike()
    {
        _isLightning = true;
    }

    void PlayThunderSound()
    {
        _lightningSound.clip = thunderSounds[Random.Range(0, thunderSounds.Length)];
        _lightningSound.Play();
    }
}
