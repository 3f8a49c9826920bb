/*
 * Fades the sound's volume toward _soundVolume while the player is within _range of this object,
 * and toward silence otherwise.
 */
using UnityEngine;

public class FireCamp : MonoBehaviour
{
    private PlayerController _player;
    
    [SerializeField] private float _range;
    [SerializeField] private float _soundVolume;

    private AudioSource _fireSound;
    // Start is called before the first frame update
    void Start()
    {
        _player = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerController>();
        _fireSound = GetComponent<AudioSource>();
    }

    // Update is called once per frame
    void Update()
    {
        if (Vector2.Distance(_player.transform.position, transform.position) < _range)
        {
            // Fades in five times faster than it fades out. Each frame closes Time.deltaTime times
            // 5 of the gap, about 0.083 at 60 fps, against about 0.017 when fading out.
            _fireSound.volume = Mathf.Lerp(_fireSound.volume, _soundVolume, Time.deltaTime * 5f);
        }
        else
        {
            _fireSound.volume = Mathf.Lerp(_fireSound.volume, 0f, Time.deltaTime);
        }
    }
}
