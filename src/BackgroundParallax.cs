/*
 * Moves a background layer by a fraction of the camera's position to give parallax. When the
 * camera passes one sprite width beyond the layer, it shifts the layer's start point by that width
 * so the layer can repeat. A ParallaxEffect of 1 keeps the layer moving with the camera, and 0
 * leaves it fixed in the world.
 */
using UnityEngine;

public class BackgroundParallax : MonoBehaviour
{
    private float _length, _startPos, _startPosY;
    
    public GameObject Camera;
    public float ParallaxEffect;
    
    [SerializeField]
    private bool moveInHorizontal;

    private void Start()
    {
        _startPos = transform.position.x;
        _startPosY = transform.position.y;
        _length = GetComponent<SpriteRenderer>().bounds.size.x;
    }

    private void Update()
    {
        // distance is how far the camera has gone relative to the layer. For example, camera x 30
        // with effect 0.4 gives 18, and with start 0 and width 15 the start moves to 15, placing
        // the layer at 15 + 12 = 27.
        float distance = Camera.transform.position.x * (1 - ParallaxEffect);
        float movement = Camera.transform.position.x * ParallaxEffect;
        
        
        transform.position = new Vector3(_startPos + movement, transform.position.y, transform.position.z);
        
        if (distance > _startPos + _length)
        {
            _startPos += _length;
        }
        else if (distance < _startPos - _length)
        {
            _startPos -= _length;
        }

        // When enabled, the same is done on y from the layer's start y. It runs in addition to the
        // horizontal movement above.
        if (moveInHorizontal)
        {
            distance = Camera.transform.position.y * (1 - ParallaxEffect);
            movement = Camera.transform.position.y * ParallaxEffect;
            
        
            transform.position = new Vector3(transform.position.x, _startPosY + movement, transform.position.z);
        
            if (distance > _startPosY + _length)
            {
                _startPosY += _length;
                return;
            }

        
            if (distance < _startPosY - _length)
            {
                _startPosY -= _length;
            }
        }
    }
}
