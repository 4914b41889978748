/*
 * Runs a physics-driven ball. The kick methods (shotTo, passTo, passHigh, passHeader) turn a
 * target point and a power into a velocity and hand it to setVelocity, which clears the per-flight
 * flags and rebuilds the ground preview. Each FixedUpdate either pins the ball to fixedPos as a
 * kinematic body or lets the Rigidbody fly freely. It then keeps the shadows under the ball,
 * recomputes horizontal speed and the trail colour, and stores this step's position and velocity
 * for the next step and for collisions. Collisions set hitPole or bounce and play sounds. While a
 * replay plays, physics is skipped, and OnPlayback saves and restores the trail and kinematic
 * state around it.
 */
using UnityEngine;

public class Ball : MonoBehaviour
{
    /// <summary>
    /// Number of ground points in preview; doPreviews adds 1/60 of the horizontal velocity per
    /// point, so preview[59] lies 59/60 of the velocity vector away from the ball.
    /// </summary>
    public const int PREV_STEPS = 60;
    /// <summary>
    /// Horizontal speed above which FixedUpdate fades the trail toward red instead of white.
    /// </summary>
    public const float HardShot = 50f;

    /// <summary>
    /// Each setter builds a whole new Vector3, because a component of the struct returned by
    /// transform.position cannot be assigned on its own.
    /// </summary>
    public float x
    {
        get { return transform.position.x; }
        set { transform.position = new Vector3(value, transform.position.y, transform.position.z); }
    }

    public float y
    {
        get { return transform.position.y; }
        set { transform.position = new Vector3(transform.position.x, value, transform.position.z); }
    }

    public float z
    {
        get { return transform.position.z; }
        set { transform.position = new Vector3(transform.position.x, transform.position.y, value); }
    }

    /// <summary>
    /// Same pattern on the Rigidbody velocity; rigid is cached in Awake, so these properties fail
    /// before Awake has run.
    /// </summary>
    public float velocityX
    {
        get { return rigid.velocity.x; }
        set { rigid.velocity = new Vector3(value, rigid.velocity.y, rigid.velocity.z); }
    }

    public float velocityY
    {
        get { return rigid.velocity.y; }
        set { rigid.velocity = new Vector3(rigid.velocity.x, value, rigid.velocity.z); }
    }

    public float velocityZ
    {
        get { return rigid.velocity.z; }
        set { rigid.velocity = new Vector3(rigid.velocity.x, rigid.velocity.y, value); }
    }

    /// <summary>
    /// Horizontal (x/z) speed, recomputed near the end of every non-replay FixedUpdate, so code
    /// earlier in that step sees the previous step's value.
    /// </summary>
    public float speed;
    /// <summary>
    /// Seconds since the last reset or kick, summed from Game.deltaTime; OnCollisionEnter ignores
    /// lawn bounces during the first 0.1 s.
    /// </summary>
    public float flyTime;
    /// <summary>
    /// A nonzero value pins the ball there each step; Vector3.zero means free flight, so the world
    /// origin itself can never be a pinned spot.
    /// </summary>
    public Vector3 fixedPos;
    /// <summary>
    /// Height that a pinned ball's y moves toward, 0.2 per step.
    /// </summary>
    public float fixedHeight;
    
    /// <summary>
    /// Position at the end of the previous FixedUpdate; the pinned branch uses the difference to it
    /// to roll the ball visually.
    /// </summary>
    public Vector3 pos3dPrev;
    public Vector3 dir;

    public bool hitPole;
    public bool bounce;
    /// <summary>
    /// x and z velocity from the previous step; the z value is stored in the y component.
    /// </summary>
    public Vector2 velocityPrev;

    Rigidbody rigid;
    Color trailTargetColor;
    
    public Transform shadow1;
    public Transform shadow2;
    public Transform landspot;
	
    Game game;
    PlayerProfile pp;

    /// <summary>
    /// Captured in Awake and written back every step so the shadows keep their orientation instead
    /// of inheriting the ball's spin.
    /// </summary>
    Quaternion shadowRot1;
    Quaternion shadowRot2;
    Quaternion landspotRot;

    public Vector3[] preview;

    ParticleSystem grasParticle;


	// audio clips
	[Header("Audio Clips")]
	public AudioClip audioClipBallKick;
	public AudioClip audioClipBallBounce;
	public AudioClip audioClipBallPole;
	public AudioClip audioClipBallNet;
	public AudioClip audioClipBallStop;

    bool playbackTrailWasEnabled;
    bool playbackWasKinematic;

    /// <summary>
    /// Needs scene objects named "Game" and "GrasParticle" and assigned shadow and landspot
    /// transforms; a missing one throws here.
    /// </summary>
    void Awake()
    {
        preview = new Vector3[PREV_STEPS];

        game = GameObject.Find("Game").GetComponent<Game>();
        pp = PlayerProfile.Instance;
        rigid = GetComponent<Rigidbody>();
        rigid.maxAngularVelocity = 20;

        shadowRot1 = shadow1.rotation;
        shadowRot2 = shadow2.rotation;
        landspotRot = landspot.rotation;

        grasParticle = GameObject.Find("GrasParticle").GetComponent<ParticleSystem>();
    }

    /// <summary>
    /// Puts the ball at rest at the given point and clears the flight state; isKinematic and
    /// preview are left unchanged.
    /// </summary>
    public void reset(float px, float py, float pz)
    {
        flyTime = 0;
        hitPole = false;
        bounce = false;

        transform.position = new Vector3(px, py, pz);
        rigid.velocity = Vector3.zero;
        rigid.angularVelocity = Vector3.zero;
        trailTargetColor = Color.white;

        fixedPos = Vector3.zero;
        speed = 0;
    }

    /// <summary>
    /// Zeroing fixedPos releases a pinned ball and isKinematic is turned off here, so the velocity
    /// takes effect immediately rather than on the next step.
    /// </summary>
    public void setVelocity(float velocityX, float velocityY, float velocityZ)
    {
        flyTime = 0;
        hitPole = false;
        bounce = false;
        fixedPos = Vector3.zero;
        rigid.isKinematic = false;
        rigid.velocity = new Vector3(velocityX, velocityY, velocityZ);
        doPreviews();
    }

    /// <summary>
    /// Horizontal speed is power*30 toward the target; vertical speed is 15, or 0 for a header,
    /// plus 10 when overGoal. Example: power 1 gives 30 horizontal and 15 up, and a header over the
    /// goal gives 10 up. The kick sound uses the unscaled power as volume.
    /// </summary>
    public void shotTo(float xx, float zz, float power, bool header = false, bool overGoal = false)
    {
        float powerOriginal = power;
        power *= 30;
        dir = new Vector3(xx - transform.position.x, 0, zz - transform.position.z);
        dir.Normalize();
        setVelocity(dir.x * power, (header ? 0 : 15) + (overGoal ? 10 : 0), dir.z * power);
		Game.PlayRecordableAudioClip (audioClipBallKick, Vector3.zero, powerOriginal);
    }

    /// <summary>
    /// Lift grows with power and with distance beyond 15 (distance capped at 25), and every unit of
    /// lift takes 0.75 off the horizontal speed. Example: power 1, target 20 away: lift =
    /// clamp(-7+12)=5, plus 5 = 10; horizontal = 20+18-7.5 = 30.5. toHead adds 8 lift and so
    /// removes 6 horizontal speed.
    /// </summary>
    public void passTo(float xx, float zz, float power, bool toHead = false, bool playSound = true)
    {
        float powerOriginal = power;
        dir = new Vector3(xx - transform.position.x, 0, zz - transform.position.z);
        float dirmag = Mathf.Clamp(dir.magnitude, 0, 25);
        float lift = Mathf.Clamp(-7 + (power*12), 0, 15);
        if (dirmag > 15)
            lift += Mathf.Clamp(dirmag - 15, 0, 15);
        if (toHead)
            lift += 8;
        power = (power*20 + (dirmag*0.9f)) - (lift*0.75f);
        dir.Normalize();
        setVelocity(dir.x * power, lift, dir.z * power);
        if (playSound)
		    Game.PlayRecordableAudioClip (audioClipBallKick, Vector3.zero, 0.25f);
    }

    /// <summary>
    /// High ball: horizontal power*18 and vertical 25+power*3; power 1 gives 18 and 28.
    /// </summary>
    public void passHigh(float xx, float zz, float power)
    {
        dir = new Vector3(xx - transform.position.x, 0, zz - transform.position.z);
        dir.Normalize();
        setVelocity(dir.x * power * 18, 25 + (power * 3), dir.z * power * 18);
		Game.PlayRecordableAudioClip (audioClipBallKick, Vector3.zero, 0.25f);
    }

    /// <summary>
    /// Power comes only from distance: dist 10 gives clamp(12.5)=12.5 horizontal and 25 up; dist 40
    /// gives 44, clamped to 35, and 28 up.
    /// </summary>
    public void passHeader(float xx, float zz)
    {
        dir = new Vector3(xx - transform.position.x, 0, zz - transform.position.z);
        float dist = dir.magnitude;
        dir.Normalize();
        float pwr = Mathf.Clamp((dist * 1.05f) + 2, 5, 35);
        setVelocity(dir.x * pwr, 24 + (dist * 0.1f), dir.z * pwr);
		Game.PlayRecordableAudioClip (audioClipBallKick, Vector3.zero, 0.25f);
    }

    void FixedUpdate()
    {
        if (Game.playbackModeActive)
        {
            // ignore physics whilst playing back replay
            return;
        }

        // Uses Game.deltaTime rather than Unity's fixed step, so flyTime follows the game's own
        // clock.
        flyTime += Game.deltaTime;

        if (fixedPos != Vector3.zero)
        {
            // fixed to stick
            rigid.isKinematic = true;
            // y moves 0.2 per step and stops once within ±0.2 of fixedHeight, which prevents it
            // from jittering around the target. Example: target 1 from 0.5 goes 0.7, 0.9 and then
            // holds at 0.9.
            float dirHeight = 0.2f;
            if (fixedPos.y < fixedHeight - dirHeight)
                fixedPos.y += dirHeight;
            else if (fixedPos.y > fixedHeight + dirHeight)
                fixedPos.y -= dirHeight;
            transform.position = fixedPos;
            // These locals shadow the x and z properties and hold this step's movement; rotating
            // about world axes in proportion to it makes the pinned ball appear to roll in its
            // direction of travel.
            float x = fixedPos.x - pos3dPrev.x;
            float z = fixedPos.z - pos3dPrev.z;
            dir = new Vector3(x, 0, z);
            dir.Normalize();
            transform.Rotate(z * 150, 0, -x * 150, Space.World);
        }
        else
        {
            if (rigid.isKinematic)
                rigid.isKinematic = false;
            // Spin is added only when the previous step's horizontal speed exceeds 15;
            // VelocityChange ignores the ball's mass.
            if (speed > 15)
                rigid.AddTorque(velocityZ * 5 * (speed - 3), 0, -velocityX * 5 * (speed - 3), ForceMode.VelocityChange);
            // Keeps a free ball from sinking below ground level.
            if (transform.position.y < 0)
                transform.position = new Vector3(transform.position.x, 0, transform.position.z);
        }

        shadow1.transform.position = new Vector3(transform.position.x, 0.05f, transform.position.z);
        shadow2.transform.position = new Vector3(transform.position.x, 0.05f, transform.position.z);
        shadow1.rotation = shadowRot1;
        shadow2.rotation = shadowRot2;
        
        // Only horizontal velocity counts toward speed, so a vertical drop does not affect the
        // trail or the thresholds.
        Vector2 vel2D = new Vector2(rigid.velocity.x, rigid.velocity.z);
        speed = vel2D.magnitude;
        if (speed > HardShot)
            trailTargetColor = new Color(0.9f, 0.3f, 0.3f);
        else
            trailTargetColor = Color.white;
        TrailRenderer trail = GetComponent<TrailRenderer>();
		// Colour moves 8% toward the target each step, so red fades in and out over many steps
		// rather than switching at once.
		Color trailColor = Color.Lerp (trail.material.color, trailTargetColor, 0.08f);
		// Alpha is speed*0.05-0.1, clamped: invisible at speed 2 or below, fully opaque from 22,
		// and 0.4 at speed 10. It is forced to 0 once game.out_ is set and game.timer exceeds
		// 0.75.
		if (game.out_ != 0 && game.timer > 0.75f)
		{
			trail.material.color = new Color(trailColor.r, trailColor.g, trailColor.b, 0);
		}
		else
		{
			trail.material.color = new Color(trailColor.r, trailColor.g, trailColor.b, Mathf.Clamp01(speed * 0.05f - 0.1f));
		}

        // Done last, so the preview and the stored previous values reflect this step's final
        // position and velocity.
        doPreviews();
        pos3dPrev = transform.position;
        velocityPrev = new Vector2(velocityX, velocityZ);
    }

    void OnCollisionEnter(Collision other)
    {
        // Poles are recognised by name prefix; volume reaches full at speed 10.
        if (other.gameObject.name.StartsWith("Pole"))
        {
			Game.PlayRecordableAudioClip (audioClipBallPole, Vector3.zero, Mathf.Clamp01(speed*0.1f));
            hitPole = true;
        }
        else
        {
            // A lawn bounce counts only after 0.1 s of flight and with a vertical speed above 5,
            // which filters out rolling contact and the kick itself.
            if (flyTime > 0.1f && Mathf.Abs(rigid.velocity.y) > 5 && other.gameObject.name == "LawnPhysic")
            {
				Game.PlayRecordableAudioClip (audioClipBallBounce, Vector3.zero, Mathf.Clamp01(Mathf.Abs(rigid.velocity.y) * 0.1f));
                bounce = true;
                if (speed > 10)
                {
                    // grass splash
                    grasParticle.transform.position = new Vector3(transform.position.x, 0, transform.position.z);
                    grasParticle.transform.rotation = Quaternion.Euler(300, 0, 0);
                    grasParticle.Play();
                    // add some push
                    velocityX = velocityPrev.x * 0.6f;
                    velocityZ = velocityPrev.y * 0.6f;
                }
            }
            else if (other.gameObject.name.StartsWith("NetBack"))
            {
				Game.PlayRecordableAudioClip (audioClipBallNet, Vector3.zero, Mathf.Clamp01(speed * 0.05f));
                // The parent of a "NetBack" object must carry a Goal component.
                other.gameObject.transform.parent.GetComponent<Goal>().NetHit(this);
            }
            else if (other.gameObject.name == "Net")
            {
            	Game.PlayRecordableAudioClip (audioClipBallNet, Vector3.zero, Mathf.Clamp01(speed * 0.1f));
            }
        }
    }

    /// <summary>
    /// A straight ground line that ignores height, gravity and drag. Example: velocityX 30 gives
    /// step 0.5, so preview[59] lies 29.5 beyond x.
    /// </summary>
    void doPreviews()
    {
        preview[0] = new Vector3(x, 0, z);
        float stepX = (velocityX / PREV_STEPS);
        float stepZ = (velocityZ / PREV_STEPS);

        for (int i = 1; i < PREV_STEPS; i++)
        {
            preview[i] = preview[i - 1] + new Vector3(stepX, 0, stepZ);
        }
    }

    void OnDrawGizmos()
    {
    }

    /// <summary>
    /// Saves the trail and kinematic state on entering a replay and restores it on leaving; a
    /// second entry without an exit overwrites the saved values with the replay state.
    /// </summary>
    public void OnPlayback(bool playbackMode)
    {
        if (playbackMode)
        {
            playbackTrailWasEnabled = GetComponent<TrailRenderer>().enabled;
            playbackWasKinematic = GetComponent<Rigidbody>().isKinematic;
            GetComponent<TrailRenderer>().enabled = false;
            GetComponent<Rigidbody>().isKinematic = true;
        }
        else
        {
            GetComponent<TrailRenderer>().enabled = playbackTrailWasEnabled;
            GetComponent<Rigidbody>().isKinematic = playbackWasKinematic;
        }
    }

    public void DisableBallKinematic()
    {
    }
}
