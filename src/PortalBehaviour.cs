/*
 * Grows the portal and brightens its light as the player comes near. On player contact it stores
 * the target scene in GameStatus, saves it, calls UpdateLevelTime0 and loads that scene. An empty
 * sceneToLoad leaves only the visual effect.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Rendering.Universal;

public class PortalBehaviour : MonoBehaviour
{
    [SerializeField] private string sceneToLoad   = "";
    [SerializeField] private float  maxScale      = 1f;
    [SerializeField] private float  range         = 3f;
    [SerializeField] private float  lightMaxIntensity = 1f; 
    [SerializeField] private float  lightMinIntensity = 0f;
    [SerializeField] private float  minDistance      = 5f;
    [SerializeField] private float  minScale;
    [SerializeField] private Light2D   portalLight;
    private                 float  _currentScale   = 0f;
    private                 GameObject _player;

    void Start()
    {
        _player = GameObject.FindGameObjectWithTag("Player");
        _currentScale = minScale;
    }

    void Update()
    {
        // Measures distance beyond minDistance, clamped to 0..range. With the defaults, a player
        // 6.5 units away gives 1.5, so distance/range is 0.5 and scale sits halfway between
        // maxScale and minScale. At 5 units or closer the portal is at maxScale.
        var distance = Mathf.Clamp(Vector3.Distance(_player.transform.position, transform.position) - minDistance, 0f, range);
        var scale = Mathf.Lerp(maxScale, minScale, distance / range);

        transform.localScale = new Vector3(scale, scale, scale);

        var lightIntensity = Mathf.Lerp(lightMaxIntensity, lightMinIntensity, distance / range);

        portalLight.intensity = lightIntensity;
    }

    void OnTriggerEnter2D(Collider2D collision)
    {

        if(collision.CompareTag("Player") && sceneToLoad != "")
        {
            GameObject.Find("GameStatus").GetComponent<GameStatus>().CurrentScene = sceneToLoad;
            GameObject.Find("GameStatus").GetComponent<GameStatus>().SaveCurrentScene();

            GameObject.Find("GameStatus").GetComponent<GameStatus>().UpdateLevelTime0();

            // The GameStatus updates come first so they finish before the current scene is
            // replaced.
            SceneManager.LoadScene(sceneToLoad);
        }
    }
}
