/*
 * A checkpoint trigger that hands its own transform to CheckpointSystem when the player enters. On
 * reload, RestoreObject either spawns a fresh prefab copy where the reference object stands, or,
 * on the final checkpoint, resets the boss's health and spawned enemies and moves the boss back.
 */
using UnityEngine;

public class Chec : MonoBehaviour
{
    private CheckpointSystem _checkpointSystem;

    [SerializeField]
    private GameObject _objectToRestore;
    [SerializeField]
    private GameObject _objectPrefab;
    
    [SerializeField] 
    private bool isFinalCheckpoint;


    // Start is called before the first frame update
    void Start()
    {
        _checkpointSystem = GameObject.Find("CheckpointSystem").GetComponent<CheckpointSystem>();
    }

    /// <summary>
    /// RestoreObject reads _objectToRestore's position in both branches, so the caller checks this
    /// first. A destroyed object also compares equal to null.
    /// </summary>
    public bool IsAnyObjectToRestore()
    {
        if (_objectToRestore == null)
        {
            return false;
        }
        return true;
    }

    public void RestoreObject()
    {
        if (isFinalCheckpoint)
        {
            
            GameObject boss = GameObject.Find("Boss");
            
            boss.GetComponent<BossBehaviour>().ResetHealth();
            boss.GetComponent<BossBehaviour>().ResetSpawnedEnemies();
            boss.transform.position = _objectToRestore.transform.position;
            return;
        }
        GameObject obj = Instantiate(_objectPrefab, _objectToRestore.transform.position, Quaternion.identity);

        obj.transform.position = _objectToRestore.transform.position;
    }
    
    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.CompareTag("Player"))
        {
            
            _checkpointSystem.SaveCheckpoint(transform);
        }
    }
    
    
}
