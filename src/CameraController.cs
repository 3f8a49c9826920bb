/*
 * Follows the player, damping x and y separately, then clamps the camera so its view stays inside
 * optional UI-rect bounds. MoveCameraDown switches to a mode that keeps x and eases y to a fixed
 * height, and RestoreDefaultPosition switches back. Awake measures the orthographic view once, and
 * the clamp depends on that size. Start also turns off vSync and caps the frame rate.
 */
using UnityEngine;

/// <summary>
/// Each rect is an optional border, and an unset one leaves that side unclamped. The edge facing
/// the view is the rect's center plus or minus half its width or height.
/// </summary>
[System.Serializable]
public class Constraints{
    public RectTransform left;
    public RectTransform right;
    public RectTransform top;
    public RectTransform bottom;
}

public class CameraController : MonoBehaviour
{
    
    /// <summary>
    /// The target y for the non-following mode, set by MoveCameraDown.
    /// </summary>
    private float _cameraOffsetY;
    
    [SerializeField]
    private Vector3 offset = new Vector3(0, 0, -4);
    [SerializeField]
    private float smoothTimeX = 0.35f;
    [SerializeField]
    private float smoothTimeY = 0.2f;
    
    private bool _followPlayer = true;
    
    /// <summary>
    /// SmoothDamp state shared by both modes. The follow mode passes its x and y components
    /// separately.
    /// </summary>
    private Vector3 velocity = Vector3.zero;
    
    private Transform _target;
    
    [SerializeField]
    private Constraints constraints;

    private void Start()
    {
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 144;
        _target = GameObject.FindGameObjectWithTag("Player").transform;
    }

    private float _cameraWidth;
    private float _cameraHeight;
    /// <summary>
    /// Orthographic size is half the view height. For example, size 5 at 16:9 gives a world view of
    /// 10 high by about 17.8 wide.
    /// </summary>
    private void Awake()
    {
        Camera cam = Camera.main;
        
        float height = cam.orthographicSize;
        float width = (cam.aspect * height);
        _cameraWidth = width*2;
        _cameraHeight = height*2;
    }


    private void Update()
    {
        if (_followPlayer)
        {
            FollowPlayer();
            return;
        }
        // In this mode x and z stay as they are, so only y moves, using the vertical smooth time,
        // and no clamp applies.
        Vector3 targetPosition = new Vector3(transform.position.x, _cameraOffsetY, transform.position.z);
        transform.position = Vector3.SmoothDamp(transform.position, targetPosition, ref velocity, smoothTimeY);
       
    }

    private void FollowPlayer()
    {
        Vector3 targetPosition = _target.position + offset;
        
        float smoothPositionX = Mathf.SmoothDamp(transform.position.x, targetPosition.x, ref velocity.x, smoothTimeX);
        float smoothPositionY = Mathf.SmoothDamp(transform.position.y, targetPosition.y, ref velocity.y, smoothTimeY);
        transform.position = new Vector3(smoothPositionX, smoothPositionY, transform.position.z);
        
        StayInConstraints();
    }
    
    /// <summary>
    /// Each side uses the max or min of the camera edge and the bound edge, then converts back to a
    /// center. Right and bottom start from the center that left and top clamped and are applied
    /// last, so they win when the bounds are narrower than the view.
    /// </summary>
    private void StayInConstraints()
    {
        float cameraLeftBorder = transform.position.x - _cameraWidth/2;
        float cameraTopBorder = transform.position.y + _cameraHeight/2;
        
        
        float clampedX = transform.position.x;
        float clampedY = transform.position.y;

        

        if (constraints.left != null)
        {
            // Example: a view 17.8 wide at x = 0 has its left edge at -8.9. A left bound whose
            // inner edge is at -5 gives a max of -5, so the center becomes -5 + 8.9 = 3.9.
            clampedX = Mathf.Max(cameraLeftBorder, constraints.left.position.x + constraints.left.rect.width / 2);
            clampedX += _cameraWidth/2;
        }
        if (constraints.right != null)
        {
            clampedX = Mathf.Min(clampedX + _cameraWidth/2, constraints.right.position.x - constraints.right.rect.width / 2);
            clampedX -= _cameraWidth/2;
        }
        if (constraints.top != null)
        {
            clampedY = Mathf.Min(cameraTopBorder, constraints.top.position.y - constraints.top.rect.height / 2);
            clampedY -= _cameraHeight/2;
        }
        if (constraints.bottom != null)
        {
            clampedY = Mathf.Max(clampedY - _cameraHeight/2, constraints.bottom.position.y + constraints.bottom.rect.height / 2);
            clampedY += _cameraHeight/2;
        }
        
        transform.position = new Vector3(clampedX, clampedY, transform.position.z);
    }

    public void MoveCameraDown(float offsetY = 0)
    {
        _followPlayer = false;
        
        // Stores the current y minus the offset, so the camera eases down by offsetY from wherever
        // it is when called. Each further call goes lower from the new position.
        _cameraOffsetY = transform.position.y - offsetY;
    }

    public void RestoreDefaultPosition()
    {
        _followPlayer = true;
    }
}
