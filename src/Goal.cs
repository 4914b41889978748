using UnityEngine;

/// <summary>
/// A goal (the parent of its "NetBack" colliders). When the ball hits the back net, the net bulges
/// out behind the goal, the more the faster the ball, and eases back.
/// </summary>
public class Goal : MonoBehaviour
{
    // Bulge per unit of ball speed, the largest bulge, and how fast it eases back per second.
    const float BULGE_PER_SPEED = 0.02f;
    const float MAX_BULGE = 1f;
    const float EASE = 3f;

    public Transform net;

    Vector3 restPos;
    Vector3 outward;
    float bulge;

    void Awake()
    {
        restPos = net.position;
        // Behind the goal is away from the centre spot along the pitch.
        outward = new Vector3(Mathf.Sign(transform.position.x), 0, 0);
    }

    public void NetHit(Ball ball)
    {
        bulge = Mathf.Max(bulge, Mathf.Min(ball.speed * BULGE_PER_SPEED, MAX_BULGE));
    }

    void Update()
    {
        bulge *= Mathf.Exp(-EASE * Time.deltaTime);
        net.position = restPos + outward * bulge;
    }
}
