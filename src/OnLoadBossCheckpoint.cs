/*
 * At start, looks up the BossBehaviour on the object named Boss. On trigger entry, it checks
 * whether the entering object is tagged Player.
 */
using UnityEngine;

public class OnLoadBossCheckpoint : MonoBehaviour
{
    private BossBehaviour _bossBehaviour;
    [SerializeField] 
    private GameObject defaultPosition;
    // Start is called before the first frame update
    void Start()
    {
        _bossBehaviour = GameObject.Find("Boss").GetComponent<BossBehaviour>();
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.tag == "Player")
        {
            
        }
    }
}
