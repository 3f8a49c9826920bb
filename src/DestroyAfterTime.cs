using UnityEngine;

/// <summary>
/// Destroys this object a fixed number of seconds after Start.
/// </summary>
public class DestroyAfterTime : MonoBehaviour
{
    [SerializeField]
    private float destroyObjectAfterTime = 2.0f;
    // Start is called before the first frame update
    void Start()
    {
        Destroy(gameObject, destroyObjectAfterTime);
    }
}
