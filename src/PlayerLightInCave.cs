/*
 * Swaps outdoor lighting for cave lighting. On Start it records the intensity of every Light2D
 * tagged "WorldLight" and of the player's own light. Each frame it moves the world lights toward
 * zero and the player light toward its recorded level while GameStatus.playerInCave is set, and
 * does the reverse otherwise. The trigger here only ever sets that flag to true.
 */
using UnityEngine.Rendering.Universal;
using UnityEngine;

public class PlayerLightInCave : MonoBehaviour
{
    private Light2D[] _lights;
    private float[]   _lightIntensities;

    private GameStatus _gameStatus;
    [SerializeField] private Light2D _playerLightInCave;
    private float _playerLightIntensity;

    void Start()
    {
        _gameStatus = GameObject.Find("GameStatus").GetComponent<GameStatus>();
        _playerLightIntensity = _playerLightInCave.intensity;

        // Each tagged object must carry a Light2D, or the intensity reads below fail on a missing
        // component.
        _lights = new Light2D[GameObject.FindGameObjectsWithTag("WorldLight").Length];
        
        for(int a = 0; a < GameObject.FindGameObjectsWithTag("WorldLight").Length; a++)
        {
            _lights[a] = GameObject.FindGameObjectsWithTag("WorldLight")[a].GetComponent<Light2D>();
        }

        _lightIntensities = new float[_lights.Length];
            
        for(int a = 0; a < _lights.Length; a++)
        {
            _lightIntensities[a] = _lights[a].intensity;
        }
    }

    private void Update()
    {
        if(_gameStatus.playerInCave)
        {
            for(int a = 0; a < _lights.Length; a++)
            {
                // Lerp with t 0.1 closes a tenth of the remaining gap per frame, so 1.0 becomes
                // 0.9, then 0.81. The fade speed therefore depends on frame rate.
                _lights[a].intensity = Mathf.Lerp(_lights[a].intensity, 0.0f, 0.1f);
            }

            _playerLightInCave.intensity = Mathf.Lerp(_playerLightInCave.intensity, _playerLightIntensity, 0.1f);
            return;
        }

        for(int a = 0; a < _lights.Length; a++)
        {
            _lights[a].intensity = Mathf.Lerp(_lights[a].intensity, _lightIntensities[a], 0.1f);
        }

        _playerLightInCave.intensity = Mathf.Lerp(_playerLightInCave.intensity, 0.0f, 0.1f);
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if(other.CompareTag("Player"))
        {
            _gameStatus.playerInCave = true;
        }
    }
}
