using UnityEngine;

/// <summary>
/// Scrolls right at a constant speed regardless of the player.
/// </summary>
public class CameraAlwaysMoving : MonoBehaviour
{
    [SerializeField]
    private float speed = 1f;

    // Update is called once per frame
    void Update()
    {
        transform.position += speed * Time.deltaTime * Vector3.right;
    }
}
