using UnityEngine;

/// <summary>
/// Moves the main camera: it follows an object from an offset, or flies to another camera's view
/// (the goal views), easing there in LateUpdate. Its rotation while following is the one it has in
/// the scene.
/// </summary>
public class CameraMove : MonoBehaviour
{
    // How quickly the camera closes in on its target, per second.
    const float EASE = 4f;

    public Vector3 basePos;
    public GameObject follow;

    Quaternion baseRot;
    Vector3 targetPos;
    Quaternion targetRot;
    float shiftX;
    float height;
    float distance;

    void Awake()
    {
        baseRot = transform.rotation;
        targetPos = transform.position;
        targetRot = baseRot;
    }

    /// <summary>
    /// Follows target at its x plus shiftX, at height, and at its z plus distance.
    /// </summary>
    public void Follow(GameObject target, float shiftX, float height, float distance)
    {
        follow = target;
        this.shiftX = shiftX;
        this.height = height;
        this.distance = distance;
        targetRot = baseRot;
    }

    /// <summary>
    /// Stops following and flies to t's position and rotation.
    /// </summary>
    public void TransformTo(Transform t)
    {
        follow = null;
        targetPos = t.position;
        targetRot = t.rotation;
    }

    /// <summary>
    /// Back to the base view at once.
    /// </summary>
    public void Reset()
    {
        follow = null;
        targetPos = basePos;
        targetRot = baseRot;
        transform.position = basePos;
        transform.rotation = baseRot;
    }

    void LateUpdate()
    {
        if (follow != null)
        {
            Vector3 p = follow.transform.position;
            targetPos = new Vector3(p.x + shiftX, height, p.z + distance);
        }
        float t = 1 - Mathf.Exp(-EASE * Time.deltaTime);
        transform.position = Vector3.Lerp(transform.position, targetPos, t);
        transform.rotation = Quaternion.Slerp(transform.rotation, targetRot, t);
    }
}
