using UnityEngine;

/// <summary>
/// The player trigger only logs; Break is empty.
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
            Debug.Log("powinna sie zlamac ale nie chcialo m isie tego robic jeszcze");
            Break();
        }
    }

    void Break()
    {
        
    }
}
