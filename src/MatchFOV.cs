using UnityEngine;

/// <summary>
/// Needs a Camera on both this object and its parent.
/// </summary>
public class MatchFOV : MonoBehaviour
{
    private Camera cameraToMatch;
    private Camera thisCamera;
    // Start is called before the first frame update
    void Start()
    {
        thisCamera = GetComponent<Camera>();
        cameraToMatch = transform.parent.GetComponent<Camera>();
    }
    /// <summary>
    /// Copies the parent camera's FOV every frame, after any Update changed it, so both cameras keep
    /// the same view.
    /// </summary>
    void LateUpdate()
    {
        thisCamera.fieldOfView = cameraToMatch.fieldOfView;
    }
}
