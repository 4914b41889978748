/*
 * Moves and animates one on-pitch character, either from its own target (runTo) or from outside
 * calls to the do* methods. FixedUpdate advances the timers and then, outside playback mode, runs
 * a fixed chain: clamp the position and target, write pos3d onto the rig (or read it back while
 * ragdolled), ease the yaw, step the action state machine, choose a facing, and place the shadow
 * and marker sprites. Each do* method clears all action counters through resetStats, sets one
 * counter and requests an animator state. Anim then handles only the first nonzero counter in its
 * priority order and usually returns to standing once the matching clip stops playing. The role
 * setter picks one of four rigs, destroys the other three and colours the kept rig.
 */
using UnityEngine;
using System;

public class Stick : MonoBehaviour
{
	[Header("Assembling")]
	public GameEngineAnimatedCharacter animatedCharacterPlayer;
	public GameEngineAnimatedCharacter animatedCharacterGoalie;
	public GameEngineAnimatedCharacter animatedCharacterPlayerGirl;
	public GameEngineAnimatedCharacter animatedCharacterGoalieGirl;
	public Transform visualParts;
	public Transform shadow1;
	public Transform shadow2;
	public Transform control;
	public Transform arrow;
	[HideInInspector]
	public GameEngineAnimatedCharacter animatedCharacter;
	protected SpriteRenderer spriteRendererArrow;
	protected SpriteRenderer spriteRendererControl;
	protected Animator animator;

	[Header("Audio Clips")]

	public AudioClip audioClipGrunt1;
	public AudioClip audioClipGrunt2;
	public AudioClip audioClipGrunt3;
	public AudioClip audioClipPain;

	public AudioClip audioClipGrunt1girl;
	public AudioClip audioClipGrunt2girl;
	public AudioClip audioClipGrunt3girl;
	public AudioClip audioClipPaingirl;


	[Header("Configuration")]
	public int KI;
	public Game.Team team;
	[HideInInspector]
	public bool playbackAnimatorWasEnabled;
	private Game.Role _role;
	public float speed;
	public bool active;
	public bool isWoman;
	public bool dontRun;
	public bool dontMove;
	public bool dontWalk;
	public bool rotationFixed;
	public Vector3 basePos;
	/// <summary>
	/// Authoritative position, copied into the rig's localPosition each step unless the rig is a
	/// ragdoll, in which case it follows the pelvis.
	/// </summary>
	public Vector3 pos3d;
	public Vector3 runTo;
	/// <summary>
	/// Unit direction on the ground plane: its x is world x and its y holds world z.
	/// </summary>
	public Vector2 runDir;
	public Vector3 posShadow;
	public float rot3d;
	/// <summary>
	/// Current yaw, stepped by rot3dspeed degrees per fixed step toward the target rot3d.
	/// </summary>
	public float rot3dnow;
	public float rot3dspeed;
	/// <summary>
	/// Distance moved along runDir per fixed step.
	/// </summary>
	public float curSpeed;
	public float interceptCnt;
	public float defend;
	/// <summary>
	/// Action counters: nonzero means that action is active, and several use 1 and 2 as phases.
	/// </summary>
	public int run;
	public int faint;
	public int standup;
	public int chearJump;
	public int dance;
	/// <summary>
	/// Compared with timer*100, so a value of 50 ends the wait once timer passes 0.5.
	/// </summary>
	public int waitMs;
	public int trip;
	public int goaljump;
	public int pass;
	public int kick;
	public int throwin;
	public int slide;
	public int receive;
	public int jump;
	public int chear;
	public bool holdingBall;
	/// <summary>
	/// Time since the current action started; resetStats sets it back to zero.
	/// </summary>
	public float timer;
	public float timerEvalRun;
	/// <summary>
	/// Never reset here; it drives the pulsing of the pass-target ring.
	/// </summary>
	public float life;
	public Vector3 basePosOrg;
	public float goaljumpHeight;
	private Ball ball;
	private Game game;
	private ParticleSystem grasParticleRun;
	private AudioClip audioClipGrunt;
	private string gizmo;
	private Vector3 scaleArrow;
	private Joypad joypad;

	public Game.Role role { get { return _role; } 
		set {
			// The animator is disabled while its avatar is swapped, and Rebind afterwards binds it
			// to the kept rig's skeleton.
			animator.enabled = false;
			TeamDefinition teamDef = null;
			int colorScheme = 0;
			PlayerProfile profile = PlayerProfile.Instance;
			if (team == Game.Team.Team1) {
				teamDef = profile.selectedTeam1;
				// Team1 uses teamColors[0] and any other team uses teamColors[1].
				colorScheme=profile.teamColors[0];
			} else {
				teamDef = profile.selectedTeam2;
				colorScheme=profile.teamColors[1];
			}
			if (value == Game.Role.Goal) {
				if (teamDef.isWoman) {
					animatedCharacter = animatedCharacterGoalieGirl;
					// The three unused rigs are destroyed immediately, so afterwards only
					// animatedCharacter exists under this object.
					GameObject.DestroyImmediate(animatedCharacterPlayer.gameObject);
					GameObject.DestroyImmediate(animatedCharacterPlayerGirl.gameObject);
					GameObject.DestroyImmediate(animatedCharacterGoalie.gameObject);
				} else {
					animatedCharacter = animatedCharacterGoalie;
					GameObject.DestroyImmediate(animatedCharacterPlayer.gameObject);
					GameObject.DestroyImmediate(animatedCharacterPlayerGirl.gameObject);
					GameObject.DestroyImmediate(animatedCharacterGoalieGirl.gameObject);
				}
			}
			else {
				if (teamDef.isWoman) {
					animatedCharacter = animatedCharacterPlayerGirl;
					GameObject.DestroyImmediate(animatedCharacterPlayer.gameObject);
					GameObject.DestroyImmediate(animatedCharacterGoalieGirl.gameObject);
					GameObject.DestroyImmediate(animatedCharacterGoalie.gameObject);
				} else {
					animatedCharacter = animatedCharacterPlayer;
					GameObject.DestroyImmediate(animatedCharacterGoalieGirl.gameObject);
					GameObject.DestroyImmediate(animatedCharacterPlayerGirl.gameObject);
					GameObject.DestroyImmediate(animatedCharacterGoalie.gameObject);
				}
			}
			animator.avatar = animatedCharacter.avatar;
			animator.enabled = true;
			animator.Rebind();
			isWoman = teamDef.isWoman;
			_role = value;
			Color col1=Color.black;
			Color col2=Color.black;
			Color col3=Color.black;
			// Schemes 0 and 1 use the stored colour sets and 2 and 3 compute alternatives; any
			// other value leaves all three colours black.
			if (colorScheme==0) {
				col1=teamDef.colPants1;
				col2=teamDef.colShirt1;
				col3=teamDef.colSocks1;
			}else if (colorScheme==1) {
				col1=teamDef.colPants2;
				col2=teamDef.colShirt2;
				col3=teamDef.colSocks2;
			}else if (colorScheme==2) {
				teamDef.CalcAlternativeColor1(ref col1, ref col2, ref col3);
			}else if (colorScheme==3) {
				teamDef.CalcAlternativeColor2(ref col1, ref col2, ref col3);
			}
			ChangeCharacterColor.SetColor (animatedCharacter, col1, col2, col3, role == Game.Role.Goal);
		}
	}

	public enum AnimationState {
		Unknown = -1,
		Stand,
		Run,
		Walk,
		Kick,
		Header,
		ThrowIn,
		StandUp,
		Tackle,
		Stumble,
		BodyBlock,
		Slide,
		ChearJump,
		Dance
	}

	/// <summary>
	/// Finds the Ball and Game objects by name and caches components, so those objects and the
	/// arrow, control and GrasParticleRun children must exist before this runs.
	/// </summary>
	void Awake()
	{
		animatedCharacter = animatedCharacterPlayer;
		animator = GetComponent<Animator> ();
		// Unknown differs from every real state, so the first SetAnimationState request always
		// goes through.
		animationState = AnimationState.Unknown;
		spriteRendererArrow = arrow.GetComponent<SpriteRenderer> ();
		spriteRendererControl = control.GetComponent<SpriteRenderer> ();
		ball=GameObject.Find("Ball").GetComponent<Ball>();
		game=GameObject.Find("Game").GetComponent<Game>();
		grasParticleRun = visualParts.FindChild ("GrasParticleRun").GetComponent<ParticleSystem> ();
	}

	void Start()
	{
		basePosOrg=basePos;
		// This base scale is what DrawShadowsArrows stretches the arrow from.
		scaleArrow=arrow.transform.localScale;
		joypad=game.joypad;
	}
	
	/// <summary>
	/// Nonzero faint means the character is in the ragdoll fall or is waiting to stand up.
	/// </summary>
	public	bool isPhysics() {
		return (faint!=0);
	}

	public	bool IsConcentrated() {
		return game.isGameRunning;
	}

	public void FixedUpdate()
	{
		// Timers advance even in playback mode, although nothing else runs then.
		timer+=Game.deltaTime;
		timerEvalRun+=Game.deltaTime;
		life+=Game.deltaTime;

		if (!Game.playbackModeActive) {
			Player ();
			Position ();
			Rotations ();
			Anim ();
			LookAt ();
			DrawShadowsArrows ();
		}
	}

	public void Player()
	{
		// Pitch bounds: x within +-MAXX, and a goalkeeper's target within +-44.325.
		pos3d.x=Mathf.Clamp(pos3d.x,-Game.MAXX,Game.MAXX);
		runTo.x=Mathf.Clamp(runTo.x,-Game.MAXX,Game.MAXX);
		if (role==Game.Role.Goal) {
			runTo.x=Mathf.Clamp(runTo.x,-44.325f,44.325f);
		}

		// The z clamp applies only between game.start being set and game.end being set.
		if (game.start!=0 && game.end==0) {
			pos3d.z=Mathf.Clamp(pos3d.z,-Game.MAXZ,Game.MAXZ);
			runTo.z=Mathf.Clamp(runTo.z,-Game.MAXZ,Game.MAXZ);
		}
	}

	public void Position()
	{
		// While ragdolled, physics moves the body and pos3d follows the pelvis, so the later
		// stand-up starts where the body landed.
		if(!animatedCharacter.isRagdoll)
			animatedCharacter.transform.localPosition=pos3d;
		else
			pos3d=animatedCharacter.bodyPelvis.position;
	}

	public void Rotations()
	{
		// vollerdrehung
		while (Mathf.Abs (rot3dnow-rot3d)>180 && rot3dnow>0) rot3dnow-=360;
		while (Mathf.Abs (rot3dnow-rot3d)>180 && rot3dnow<0) rot3dnow+=360;
		
		// Steps by rot3dspeed and snaps once closer than one step; with rot3dspeed 10, -190
		// reaches -180 and then -170.
		if (Mathf.Abs (rot3dnow-rot3d)>=rot3dspeed) rot3dnow+= rot3dnow<rot3d ? rot3dspeed : -rot3dspeed; else rot3dnow=rot3d;

		if (!animatedCharacter.isRagdoll) {
			// The added 90 converts SetRot3d's atan2 angle into the model's yaw; doStandUp
			// subtracts it again.
			animatedCharacter.transform.rotation=Quaternion.Euler(0, rot3dnow + 90, 0);
		}
	}

	/// <summary>
	/// Faces the ball by default, the origin while diving, a fixed point while dancing, and runTo
	/// while running or throwing in unless defend is set. Fallen, standing-up, cheer-jumping,
	/// tripping and sliding characters keep their yaw.
	/// </summary>
	public void LookAt()
	{
		runTo.y=0;
		if (isPhysics() || standup!=0 ||chearJump!=0 || trip!=0 || slide!=0) return;
		Vector3 lookAt=ball.transform.position;
		if (goaljump!=0) {
			lookAt.Set(0,0,0);
		} else if (dance != 0)
			lookAt.Set (0, 0, -100);
		else if (run!=0 || throwin!=0 || isPhysics()) {
			if (defend==0) lookAt.Set(runTo.x,0,runTo.z);
		}
		SetRot3d(lookAt);
	}

	public void SetRot3d(Vector3 lookAt)
	{
		// With rotationFixed set, every facing request is ignored.
		if (rotationFixed)
			return;
		// The sign is flipped because atan2 on x/z runs counter-clockwise seen from above while
		// Unity yaw runs clockwise.
		rot3d=-Mathf.Rad2Deg*Mathf.Atan2(lookAt.z-pos3d.z,lookAt.x-pos3d.x);
	}
	
	public void DrawShadowsArrows()
	{
		// The shadow group follows pos3d at ground height, so shadows and grass particles stay on
		// the grass during jumps.
		posShadow=pos3d;
		posShadow.y=0;
		visualParts.position=posShadow;
		PlayerProfile profile = PlayerProfile.Instance;
		bool hasCtrl = game.HasCtrl(KI, true);
		// The ring shows for the controlled character or the pass target, and only outside demo,
		// autoRun, match end and goal.
		spriteRendererControl.enabled=!profile.demo && !profile.autoRun && game.endMatch==0 && game.goal==0 && (hasCtrl || KI==game.passTarget);
		spriteRendererArrow.enabled=spriteRendererControl.enabled && hasCtrl;
		// With several players, the colour follows joypad.currentJoypad for values 0 to 3; any
		// other value keeps the previous colour.
		if (profile.players>1 && hasCtrl) {
			if (joypad.currentJoypad==0) {	spriteRendererArrow.color = spriteRendererControl.color = Color.red;}
			if (joypad.currentJoypad==1) {	spriteRendererArrow.color =	spriteRendererControl.color = Color.blue;}
			if (joypad.currentJoypad==2) {	spriteRendererArrow.color = spriteRendererControl.color = Color.green;}
			if (joypad.currentJoypad==3) {	spriteRendererArrow.color =	spriteRendererControl.color = Color.yellow;}
		} else {
			spriteRendererArrow.color =	spriteRendererControl.color = Color.white;
		}
		// Falls beim Anstoss die Mannschaft im Ballbesitz eigentlich nicht aktiv ist, Kreis und Pfeil ausblenden
		if (game.kickoff!=0) {
			if (KI==game.passTarget && profile.players==1) {
				spriteRendererControl.enabled=false;
			}
			spriteRendererArrow.enabled=false;
		}
		if(spriteRendererControl.enabled) {
			if (KI==game.passTarget) {
				// The pass target's ring pulses its alpha between 0 and 0.8 with life; other rings
				// stay at 0.4.
				spriteRendererControl.color=new Color(spriteRendererControl.color.r,spriteRendererControl.color.g,spriteRendererControl.color.b,0.4f+Mathf.Sin(life*20)*0.4f);
			} else {
				spriteRendererControl.color=new Color(spriteRendererControl.color.r,spriteRendererControl.color.g,spriteRendererControl.color.b,0.4f);
			}
		}
		if(spriteRendererArrow.enabled) {
			// With the stick at rest, the arrow points at 0 or 180 degrees depending on game.side
			// and the team.
			float rot = (game.side==-1 && team==Game.Team.Team1) || (game.side==1 && team==Game.Team.Team2) ? 0 : 180;
			if (joypad.joy.x!=0 || joypad.joy.y!=0) {
				// atan2(x, y) measures from stick-up toward stick-right, so a stick pushed fully
				// right gives 90 - 90 = 0.
				rot=Mathf.Rad2Deg* Mathf.Atan2(joypad.joy.x, joypad.joy.y) - 90;
			}
			float add=0;
			if (joypad.ButtonPush(0)) {
				// Holding button 0 adds 6 per second of press time, up to 4, lengthening the arrow
				// and thinning it by the same amount.
				add=Mathf.Min(4.0f,joypad.buttonPressTime * 6);
			}
			arrow.rotation = Quaternion.Euler(90,rot,0);
			// Sideways arrows are shortened by up to 2.5: at rot 90 the full 2.5 is taken off the
			// x scale.
			arrow.localScale = new Vector3(scaleArrow.x-Mathf.Abs(Mathf.Sin(rot*Mathf.Deg2Rad)*2.5f)+add,scaleArrow.y-add,1);
		}
	}

	public void OnPlayback(bool playbackMode) {
		if (playbackMode) {
			// remember old state
			playbackAnimatorWasEnabled = GetComponent<Animator> ().enabled;
			// disable the animator so the transform can be moved from the outside
			GetComponent<Animator> ().enabled = false;
		}
		else {
			// restore state of animator
			GetComponent<Animator> ().enabled = playbackAnimatorWasEnabled;
		}
	}

	/// <summary>
	/// Last requested state; SetAnimationState ignores repeats, so a state is requested again only
	/// after another state has come in between.
	/// </summary>
	public AnimationState animationState;

	private bool IsAnimationRunning(AnimationState state) {
		// The enum names must match the animator's state and trigger names.
		return IsAnimationRunning (state.ToString ());
	}

	private bool IsAnimationRunning(string anim) {
		return animator.GetCurrentAnimatorStateInfo (0).IsName (anim);
	}

	private void SetAnimationState(AnimationState newState, int param = 0) {
		if (animationState == newState)
			return;
		animationState = newState;
		// The Stand, Run and Walk triggers are cleared so a stale locomotion trigger cannot fire
		// after the new state, and the dance selector is zeroed for the same reason.
		animator.ResetTrigger (AnimationState.Stand.ToString ());
		animator.ResetTrigger (AnimationState.Run.ToString ());
		animator.ResetTrigger (AnimationState.Walk.ToString ());
		animator.SetInteger ("DanceAnimation", 0);
		switch (animationState)
		{
			// Stand only sets the trigger, leaving the animator to blend; most other states also
			// call Play to switch at once.
			case AnimationState.Stand:
				animator.SetTrigger(animationState.ToString());
				break;
			case AnimationState.BodyBlock:
				// param 1 mirrors the dive, and for StandUp param 1 picks the back clip.
				animator.SetBool("MirrorBodyBlock", param==1);
				animator.SetTrigger(animationState.ToString());
				animator.Play(animationState.ToString(), 0);
				break;
			case AnimationState.StandUp:
				if (param==1) {
					animator.SetTrigger("StandUpBack");
					animator.Play("StandUpBack", 0);
				} else {
					animator.SetTrigger("StandUpFront");
					animator.Play("StandUpFront", 0);
				}
				break;
			case AnimationState.Dance:
				animator.SetInteger ("DanceAnimation", param);
				// The dance number also selects the clip, for example 2 plays Dancing2.
				animator.Play("Dancing" + param.ToString(), 0);
			break;
			case AnimationState.ChearJump: // bug in animation - we have to wait at least one frame before playing it
				animator.SetTrigger(animationState.ToString());
				break;
			default:
				animator.SetTrigger(animationState.ToString());
				animator.Play(animationState.ToString(), 0);
				break;
		}
	}

	/// <summary>
	/// Only the first active counter is handled, in this order: faint, trip, slide, goaljump,
	/// standup, receive, kick 1, kick 2, pass, cheer jump, dance, throw-in, wait, then free
	/// running. Most branches end by calling doStand once their clip is no longer playing.
	/// </summary>
	private void Anim()
	{
		const float divot=0.15f;
		// by how much units the foot goes below the grass when it hits the ground (animation divot)
		float yGrass = -Mathf.Min(animatedCharacter.transformLeftFoot.position.y,animatedCharacter.transformRightFoot.position.y)+divot;
		if (faint != 0) {
			// First fall phase: the body slides on with speed decaying by 5% a step. While the
			// pelvis rises, the knees are pushed forward and the head and pelvis backward; once it
			// falls, the pelvis is pressed down.
			if (faint == 1) {
				pos3d.x += runDir.x * curSpeed;
				pos3d.z += runDir.y * curSpeed;
				curSpeed *= 0.95f;
				if (animatedCharacter.bodyPelvis.velocity.y > 0) {
					float pow= 500 + UnityEngine.Random.Range(-50f, 50f);
					animatedCharacter.bodyLeftKnee.AddForce(runDir.x * pow	, pow * -0.2f, runDir.y * pow, ForceMode.Force);
					pow= 500 + UnityEngine.Random.Range(-50f, 50f);
					animatedCharacter.bodyRightKnee.AddForce(runDir.x * pow, pow * -0.2f, runDir.y * pow, ForceMode.Force);
					animatedCharacter.bodyHead.AddForce(runDir.x * -pow, pow * 0.5f, runDir.y * -pow, ForceMode.Force);
					animatedCharacter.bodyPelvis.AddForce(runDir.x * -pow, 0, runDir.y * -pow, ForceMode.Force);
				} else {
					float pow = -3000;
					animatedCharacter.bodyPelvis.AddForce(0, pow, 0, ForceMode.Force);
				}
				// When the head drops below 0.5, phase 2 starts with a reset timer, and the
				// stand-up begins 0.5 later.
				if (animatedCharacter.bodyHead.transform.position.y < 0.5f) {
					faint=2; //aufstehen
					timer=0;
				}
			} else if (faint==2) {
				if(timer>0.5f) doStandUp();
			}
		} else

		if (trip > 0) {
			// Tripping cancels the divot, so this target height is just minus the lower foot's
			// height.
			yGrass -= divot;
			if (trip == 1) {
				if (timer <= 0.5f) {
					// The tackle hop is a half sine over 0.5 with a peak of 1.5 at timer 0.25.
					// After that, pos3d.y halves its distance to yGrass each step until within
					// 0.25.
					float ang = timer  / 0.5f * Mathf.PI;
					float maxjump=1.5f;
					pos3d.y = Mathf.Sin (ang) * maxjump;
				} else if (Mathf.Abs(pos3d.y - yGrass)>0.25f) {
					pos3d.y = (pos3d.y+yGrass)/2;
				}
				curSpeed *= 0.92f;
			} else if (trip == 2) {
				// A stumble backs off slowly, because doTrip reversed runDir.
				curSpeed = 0.05f;
				if (Mathf.Abs(pos3d.y - yGrass)>0.25f) {
					pos3d.y = (pos3d.y+yGrass)/2;
				}
			}
			pos3d.x += runDir.x * curSpeed;
			pos3d.z += runDir.y * curSpeed;
			// The trip ends as soon as neither the Tackle nor the Stumble clip is playing.
			if (!IsAnimationRunning(AnimationState.Tackle) && !IsAnimationRunning(AnimationState.Stumble)) trip = 0;
		} else
	
		if (slide>0) {
			if (slide==1) {
				// The first slide step aims at runTo, sets speed 0.30 and turns the body 70
				// degrees off that line. slide++ keeps this from running again.
				runDir.Set (runTo.x - pos3d.x, runTo.z - pos3d.z);
				runDir.Normalize();
				curSpeed = 0.30f;
				SetRot3d(runTo);
				rot3d -= 70f;
				slide++;
			}
			if (timer <= 0.5f) {
				// Dividing by 1.0 over a 0.5 window uses only a quarter sine: the body sinks to
				// -0.375 at timer 0.5 and then stays there.
				float ang = timer  / 1.0f * Mathf.PI;
				float maxjump=-0.375f;
				pos3d.y = Mathf.Sin (ang) * maxjump;
			}
			pos3d.x += runDir.x * curSpeed;
			pos3d.z += runDir.y * curSpeed;
			curSpeed *= 0.95f;
			if (!IsAnimationRunning(AnimationState.Slide)) slide = 0;
		} else
	
		if (goaljump>0) {
			if (goaljump==1) {
				// The dive speed scales with distance at 0.0333 per unit, capped at 0.25: a target
				// 6 away gives 0.2, and one 9 away gives the cap.
				runDir.Set (runTo.x - pos3d.x, runTo.z - pos3d.z);
				float length=runDir.magnitude;
				runDir.Normalize ();
				curSpeed = length * 0.0333f;
				if (curSpeed > 0.25f) curSpeed = 0.25f;
				goaljump++;
			}
			if (timer <= 0.5f) {
				float ang = timer / 0.45f * Mathf.PI;
				pos3d.y = Mathf.Sin (ang) * goaljumpHeight;
			} else {
				curSpeed *= 0.92f;
				if (Mathf.Abs(pos3d.y - yGrass)>0.25f) {
					pos3d.y = (pos3d.y+yGrass)/2;
				}
			}
			pos3d.x += runDir.x * curSpeed;
			pos3d.z += runDir.y * curSpeed;
			// The dive ends when the BodyBlock clip stops.
			if (!IsAnimationRunning(AnimationState.BodyBlock)) goaljump = 0;
		} else

		if (standup!=0) {
			// Height moves toward yGrass by 0.25 a step and then by halving. The stand-up ends
			// after 0.5 once neither stand-up clip is playing.
			if (pos3d.y>0.26f+yGrass) {
				pos3d.y-=0.25f;
			} else if (pos3d.y<-0.26f+yGrass) {
				pos3d.y+=0.25f;
			} else {
				pos3d.y = (pos3d.y+yGrass)/2;
			}
			if (timer>0.5f && !IsAnimationRunning("StandUpBack") && !IsAnimationRunning("StandUpFront")) doStand();
		} else

		if (receive>0) {
			// Ball speed 14 gives a limit of 0.2. Above a limit of 0.1, a faster character stops
			// dead so it does not outrun the ball.
			float maxspeed = ball.speed / 70.0f;
			if (maxspeed > 0.1f && curSpeed > maxspeed) curSpeed = 0;
			if (jump != 0) {
				float ang = timer / 0.5f * Mathf.PI;
				float height = 1.0f;
				pos3d.y = Mathf.Sin(ang) * height;
			}
			// Each axis moves only while inside these bounds.
			if (Mathf.Abs (pos3d.x) < 43.875f) {
				pos3d.x += runDir.x * curSpeed;
			}
			if (Mathf.Abs (pos3d.z) < 24.375f) {
				pos3d.z += runDir.y * curSpeed;
			}
			if (jump != 0) curSpeed *= 0.95f;
			// A plain receive lasts 0.30 and a jumping one 0.50.
			if ((jump==0 && timer>0.30f) || (jump!=0 && timer>0.50f)) doStand();
		} else
	
		if (kick==1) {
			pos3d.x += runDir.x * curSpeed;
			pos3d.z += runDir.y * curSpeed;
			curSpeed *= 0.95f;
			// The ground kick hops along a half sine peaking at 1.5.
			if (timer <= 0.5f) {
				float ang = timer  / 0.5f * Mathf.PI;
				float maxheight=1.5f;
				pos3d.y = Mathf.Sin (ang) * maxheight;
			}
			if (!IsAnimationRunning(AnimationState.Kick)) doStand();
		} else
	
		if (kick==2) {
			pos3d.x += runDir.x * curSpeed;
			pos3d.z += runDir.y * curSpeed;
			curSpeed *= 0.75f;
			// The header jump starts 0.1 late and peaks at 1.5 at timer 0.35, while speed decays
			// faster than in a kick.
			if (timer>=0.1f && timer <= 0.6f) {
				float ang = (timer -0.1f) / 0.5f * Mathf.PI;
				float maxheight=1.5f;
				pos3d.y = Mathf.Sin (ang) * maxheight;
			}
			if (!IsAnimationRunning(AnimationState.Header)) doStand();
		} else
	
		if (pass>0) {
			pos3d.x += runDir.x * curSpeed;
			pos3d.z += runDir.y * curSpeed;
			curSpeed *= 0.95f;
			// A pass reuses the Kick clip and ends with it.
			if (!IsAnimationRunning(AnimationState.Kick)) doStand();
		} else

		if (chearJump!=0) {
			curSpeed = 0.025f;
			pos3d.x += runDir.x * curSpeed;
			pos3d.z += runDir.y * curSpeed;

			if (timer>0.1f && timer <= 0.6f) {
				float ang = (timer - 0.1f)  / 0.5f * Mathf.PI;
				float maxheight=2.5f;
				pos3d.y = Mathf.Sin (ang) * maxheight;
			}
			// Besides the clip check, the 0.6 wait covers the frame before the ChearJump clip
			// actually starts.
			if (timer>0.6f && !IsAnimationRunning(AnimationState.ChearJump)) doStand();
		} else

		if (dance != 0) {
			pos3d.y = (pos3d.y+yGrass)/2;
			if (timer>0.1f) {
				// After 0.1 the dance selector is cleared, and the clip that has already started
				// plays on.
				animator.SetInteger("DanceAnimation", 0);
			}
			if (timer>0.5f && !IsAnimationRunning("Dancing1") && !IsAnimationRunning("Dancing2") && !IsAnimationRunning("Dancing3")) doStand();
		} else
	
		if (throwin!=0) {
			curSpeed = 0.08f;
			pos3d.x += runDir.x * curSpeed;
			pos3d.z += runDir.y * curSpeed;
			// Phase 2 is set by throwInReleaseBallEvent; the throw-in then ends once the distance
			// to the ball exceeds 5.
			if (throwin==2 && game.distToBall(this)>5.0f)throwin=0;
		}	else
	
		if (waitMs!=0) {
			if (timer*100>waitMs) waitMs=0;
		} else {
			if (pos3d.y>0.26f+yGrass) {
				pos3d.y-=0.25f;
			} else if (pos3d.y<-0.26f+yGrass) {
				pos3d.y+=0.25f;
			} else {
				pos3d.y = (pos3d.y+yGrass)/2;
			}
			// Free movement: runDir is recomputed toward runTo every step.
			runDir.Set (runTo.x - pos3d.x, runTo.z - pos3d.z);
			float length=runDir.magnitude;
			runDir.Normalize ();
			if (length>0.25f && !dontMove) {
				// The speed factor is 0.18 for running and 0.1 for walking or for defending
				// without dontWalk.
				float anim=0.18f;
				if (defend!=0 && !dontWalk) {
					anim=0.1f;
				}
				if(dontRun && !dontWalk) {
					SetAnimationState (AnimationState.Walk, 0);
					anim=0.1f;
				} else {
					SetAnimationState (AnimationState.Run, 0);
				}
				// Blends 1:4 toward speed*anim: with speed 1 and running from rest, this gives
				// 0.036 and then 0.0648.
				curSpeed = (speed * anim + curSpeed * 4.0f) / 5;
				pos3d.x += runDir.x * curSpeed;
				pos3d.z += runDir.y * curSpeed;
				// Snaps onto the target instead of overshooting it.
				if (curSpeed>length) pos3d=runTo;
				  // doRun calls resetStats, so timer stays near zero while running.
				  doRun();
			} else {
				// Within 0.25 of the target, or with dontMove, the character stops; it plays Stand
				// only if active.
				if (active) doStand();
				run=0;
				curSpeed=0;
			}
		}
	}

	/// <summary>
	/// Clears every action counter and the timer; speed, defend and holdingBall are left as they
	/// are.
	/// </summary>
	public void resetStats() {
		run = faint = standup = receive = jump = pass = kick = trip = slide = goaljump = throwin = chear = dance = chearJump = waitMs = 0;
		timer = 0;
	}

	/// <summary>
	/// Throw-in, dance, cheer jump and run do not block this check, but an inactive character
	/// always fails it.
	/// </summary>
	public	bool canRun() {
		return (faint == 0 && standup == 0 && receive == 0 && jump == 0 && pass == 0 && kick == 0 && trip == 0 && slide == 0 && goaljump == 0 && active);
	}

	public void doStand()
	{
		// Ignored during the ragdoll fall and stand-up wait, so Anim's faint branch keeps control.
		if (isPhysics()) return;
		resetStats ();
		rot3dspeed=10;
		SetAnimationState (AnimationState.Stand, 0);
	}

	/// <summary>
	/// Starts no animation itself; Anim has already requested Run or Walk.
	/// </summary>
	public void doRun()
	{
		resetStats ();
		run = 1;
	}

	public void doChear(int type)
	{
		// Type 0 is the cheer jump; any other type is a dance number that also names the clip, and
		// Anim watches Dancing1 to Dancing3.
		if (type == 0) {
			doChearJump ();
		} else {
			doDance (type);
		}
	}

	public void doDance(int type)
	{
		if(dance!=0) return;
		resetStats ();
		dance=type;
		SetAnimationState (AnimationState.Dance, dance);
	}
	public void doChearJump()
	{
		if(chearJump!=0) return;
		if (isPhysics () || !canRun()) return;
		resetStats ();
		chearJump =1;
		// Adds a random turn from game.rnd to the facing.
		rot3d+=game.rnd(-360,360);
		SetAnimationState (AnimationState.ChearJump, 0);
	}

	public void doFaint()
	{
		if (isPhysics()) return;
		resetStats ();
		faint = 1;
		if (!isWoman) {
			Game.PlayRecordableAudioClip (audioClipPain, Vector3.zero, 1.0f);
		} else {
			Game.PlayRecordableAudioClip (audioClipPaingirl, Vector3.zero, 1.0f);
		}
		// Aims runTo 10 ball steps ahead along the ball's velocity, and faces the point 10 steps
		// behind, where the ball came from.
		runTo.Set (ball.x+ball.velocityX*10,0,ball.z+ball.velocityZ*10);
		runDir.Set (runTo.x - pos3d.x, runTo.z - pos3d.z);
		runDir.Normalize();
		Vector3 lookAt = new Vector3 (ball.x-ball.velocityX*10,0,ball.z-ball.velocityZ*10);
		SetRot3d(lookAt);
		// Setting rot3dnow equal to rot3d stops Rotations from turning the body.
		rot3dnow=rot3d;
		curSpeed=speed*0.33f;	
		animatedCharacter.EnableRagdoll();
		// Launches the pelvis 25 along runDir and 120 upward.
		animatedCharacter.bodyPelvis.velocity = new Vector3(runDir.x * 25, 120, runDir.y * 25);
	}

	public void doStandUp()
	{
		// The blend below runs only with the animator off; otherwise standup is just set and Anim
		// waits for the clips.
		if (standup>0) return;
		resetStats();
		standup=1;
		if (!animator.enabled) {
			// if animator not enabled, blend seamlessly from ragdoll transform to start of animation
			Quaternion newRot;
			Vector3 up = animatedCharacter.bodyPelvis.transform.forward;
			// The pelvis's forward axis pointing up picks the back stand-up clip and a heading
			// against the pelvis's up axis; otherwise the front clip and a heading along it.
			if (up.y>=0) {
				Vector3 dir=-animatedCharacter.bodyPelvis.transform.up;
				dir.y=0;
				newRot=Quaternion.LookRotation(dir, Vector3.up);
				SetAnimationState(AnimationState.StandUp, 1);
			} else {
				Vector3 dir=animatedCharacter.bodyPelvis.transform.up;
				dir.y=0;
				newRot=Quaternion.LookRotation(dir, Vector3.up);
				SetAnimationState(AnimationState.StandUp, 0);
			}
			// we assume the animators root bone is the pelvis (hips, whatever) and we must transform the bodypart that we want to move to the right spot
			// first calculate the look rotation we want, and not use the ragdoll transform rotation because we want to stand straight
			animatedCharacter.transform.rotation=newRot;
			// when standing up, move bodypelvis to ragdoll transform
			animatedCharacter.transform.localPosition = pos3d;
			// Subtracting 90 undoes the offset added in Rotations, so the new yaw is kept without
			// a turn.
			rot3d=rot3dnow=newRot.eulerAngles.y-90;
			animatedCharacter.EnableAnimation();
		}
	}

	public	void throwInReleaseBallEvent() {
		// Starts phase 2, in which Anim ends the throw-in once the ball is more than 5 away.
		throwin=2;
	}

	public void doThrowin()
	{
		if (throwin>0) return;
		resetStats();
		throwin=1;
		// The direction is fixed at the start, and Anim walks along it at 0.08 a step.
		runDir.Set (runTo.x - pos3d.x, runTo.z - pos3d.z);
		runDir.Normalize();
		SetAnimationState(AnimationState.ThrowIn, 0);
	}

	public void doPass()
	{
		if (pass>0) return;
		resetStats();
		pass=1;
		SetAnimationState(AnimationState.Kick, 0);
	}

	public void doKick(bool header)
	{
		if (kick>0) return;
		resetStats();
		if (!header) {
			kick=1;
			SetAnimationState(AnimationState.Kick, 0);
			// A kick boosts the current speed by 1.5 and a header by 1.25; Anim then decays it.
			curSpeed *= 1.5f;
		} else {
			kick=2;
			SetAnimationState(AnimationState.Header, 0);
			curSpeed *= 1.25f;
		}
	}

	public void doGoalJump(float overrideGoaljumpHeight=0)
	{
		if (goaljump>0) return;
		resetStats();
		goaljump=1;
		// Passing 0 means the automatic height: the ball's height, capped at 2.25.
		if (overrideGoaljumpHeight != 0) {
			goaljumpHeight=overrideGoaljumpHeight;
		} else {
			goaljumpHeight=Mathf.Min (2.25f, ball.y);
		}
		int mirror=0;
		// The dive is mirrored for a keeper at negative x moving toward larger z, or at positive x
		// moving toward smaller z.
		if ((pos3d.x < 0 && runTo.z > pos3d.z) || (pos3d.x > 0 && runTo.z < pos3d.z)) mirror=1;
		SetAnimationState(AnimationState.BodyBlock, mirror);
	}

	public void doReceive(bool dojump)
	{
		if (receive>0) return;
		resetStats();
		receive=1;
		// A jumping receive borrows the ChearJump clip; a plain one keeps the current animation.
		if (dojump) {
			jump=1;
			SetAnimationState(AnimationState.ChearJump, 0);
		}
	}

	public void doTrip()
	{
		if (trip>0) return;
		resetStats();
		// About a third of trips are tackles. The rest are stumbles that back off toward a point 5
		// units behind along runDir.
		if (UnityEngine.Random.value < 0.33f) {
			trip = 1;
		} else {
			trip = 2;
			runTo.Set(pos3d.x - runDir.x * 5, 0, pos3d.z - runDir.y * 5);
			runDir.Set(runTo.x - pos3d.x, runTo.z - pos3d.z);
			runDir.Normalize();
		}
		if (trip == 1) {
			SetAnimationState(AnimationState.Tackle, 0);
		}
		else if (trip == 2) {
			SetAnimationState(AnimationState.Stumble, 0);
		}
	}
		
	public void doSlide()
	{
		if (slide>0) return;
		resetStats();
		slide=1;
		// Anim aims the slide on its first step, because runDir and speed are set there rather
		// than here.
		SetAnimationState(AnimationState.Slide, 0);
	}
}
