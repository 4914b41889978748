using UnityEngine;

/// <summary>
/// One of a Stick's character models. It is animated by the Stick's Animator, or, after a heavy
/// foul, falls as a ragdoll: its bodies are handed to physics until it gets up again.
/// </summary>
public class GameEngineAnimatedCharacter : MonoBehaviour
{
    public Avatar avatar;
    public bool isRagdoll;

    [Header("Ragdoll")]
    public Rigidbody bodyPelvis;
    public Rigidbody bodyHead;
    public Rigidbody bodyLeftKnee;
    public Rigidbody bodyRightKnee;
    public Rigidbody[] ragdollBodyParts;

    [Header("Bones")]
    public Transform transformLeftFoot;
    public Transform transformRightFoot;
    public Transform transformLeftHand;
    public Transform transformRightHand;

    Animator animator;
    Vector3[] restPositions;
    Quaternion[] restRotations;

    void Awake()
    {
        animator = GetComponentInParent<Animator>();
        // The rest pose the bodies go back to when the animation takes over again.
        restPositions = new Vector3[ragdollBodyParts.Length];
        restRotations = new Quaternion[ragdollBodyParts.Length];
        for (int i = 0; i < ragdollBodyParts.Length; i++)
        {
            restPositions[i] = ragdollBodyParts[i].transform.localPosition;
            restRotations[i] = ragdollBodyParts[i].transform.localRotation;
        }
    }

    public void EnableRagdoll()
    {
        animator.enabled = false;
        foreach (Rigidbody rb in ragdollBodyParts)
            rb.isKinematic = false;
        isRagdoll = true;
    }

    public void EnableAnimation()
    {
        for (int i = 0; i < ragdollBodyParts.Length; i++)
        {
            Rigidbody rb = ragdollBodyParts[i];
            rb.isKinematic = true;
            rb.velocity = Vector3.zero;
            rb.angularVelocity = Vector3.zero;
            rb.transform.localPosition = restPositions[i];
            rb.transform.localRotation = restRotations[i];
        }
        animator.enabled = true;
        isRagdoll = false;
    }
}
