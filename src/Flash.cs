/*
 * Pulses a 2D light. Every flashDelay plus flashDuration seconds, Update starts flashNow. flashNow
 * raises the intensity until it reaches maxIntensity, then lowers it until it reaches zero, at 2 /
 * flashDuration units per second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Rendering.Universal;
using UnityEngine;

public class Flash : MonoBehaviour
{
    public float flashDuration = 1f;
    public float maxIntensity = 1f;
    public float flashDelay = 1f;

    Light2D _light;

    /// <summary>
    /// Starts at zero, so the first flash begins on the first frame.
    /// </summary>
    float flashTimer;

    // Use this for initialization
    void Start()
    {
        _light = GetComponent<Light2D>();
    }

    // Update is called once per frame
    void Update()
    {
        flashTimer -= Time.deltaTime;

        if (flashTimer <= 0)
        {
            StartCoroutine(flashNow());

            // reset timer to a whole new cycle
            flashTimer += (flashDelay + flashDuration);
        }
    }

    public IEnumerator flashNow()
    {
        // Half the duration per ramp; with max 1 and duration 1, each ramp takes about 0.5 s.
        float waitTime = flashDuration / 2.0f;

        while (_light.intensity < maxIntensity)
        {
            _light.intensity += Time.deltaTime / waitTime;
            yield return null;
        }

        while (_light.intensity > 0)
        {
            _light.intensity -= Time.deltaTime / waitTime;
            yield return null;
        }

        yield return null;
    }
}
