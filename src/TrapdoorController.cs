using UnityEngine;

public class TrapdoorController : MonoBehaviour, Interactable
{
    Rigidbody2D rigidBody;
    
    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        rigidBody = GetComponent<Rigidbody2D>();
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void OnInteract()
    {
        // Switching to Dynamic hands the trapdoor to gravity; nothing switches it back.
        rigidBody.bodyType = RigidbodyType2D.Dynamic;
    }
    
    public (bool, string) CanInteract()
    {
        // Always allowed, with no message.
        return (true, "");
    }
}
