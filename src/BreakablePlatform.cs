using UnityEngine;

/// <summary>
/// Breaks (is removed) when the player touches its trigger.
/// </summary>
public class BreakablePlatform : MonoBehaviour
{
    
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.CompareTag("Player"))
        {
            Break();
        }
    }

    void Break()
    {
        Destroy(gameObject);
    }
}
