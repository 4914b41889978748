/*
 * Plays parts of a quick match in the Game scene through simulated keys, axes and touches, and
 * checks Game's fields, the sticks, the camera, the ball's physics and the recorder. Match sets
 * the profile through Harness.StartMatch and then reloads the scene. Kickoff builds on Match to
 * reach a kick-off that takes buttons, and OpenPlay builds on Kickoff to reach the first pass to
 * stick 8. Most waits go through Host.RunUntil with a frame limit, so a stall fails the assertion
 * instead of hanging.
 */
using UnityEngine;
using Xunit;

// The match's parts at work in the "Game" scene. Ctrl is button 1, Alt button 2 of the keyboard.
public class MatchTests
{
    /// <summary>
    /// playersTeam alternates Team1 and Team2 for the first players slots and marks the rest
    /// NotSet. For example, players 2 gives Team1, Team2, NotSet, NotSet. time 0 replaces the 4
    /// that StartMatch sets.
    /// </summary>
    static Game Match(int players = 1, bool autoRun = false, bool touch = false)
    {
        Harness.StartMatch("QuickGame", pp =>
        {
            pp.time = 0;
            pp.autoRun = autoRun;
            pp.players = players;
            for (int i = 0; i < 4; i++)
                pp.playersTeam[i] = i >= players ? Game.Team.NotSet : (i % 2 == 0 ? Game.Team.Team1 : Game.Team.Team2);
        });
        // Joypad reads the touch screen in its Awake: the scene is loaded again.
        Input.touchSupported = touch;
        return Harness.Reload();
    }

    // Game reads the slot before Joypad updates it, so a release acts in the second frame after.
    static void Press(KeyCode key, int frames)
    {
        // The key is held for the given number of frames, then released for two frames, so the
        // release has acted before the caller goes on.
        Input.SetKey(key, true);
        Host.RunFrames(frames);
        Input.SetKey(key, false);
        Host.RunFrames(2);
    }

    // Skips the intro with a button and waits until the kick-off takes buttons.
    static Game Kickoff(int players = 1, bool autoRun = false, bool touch = false)
    {
        Game game = Match(players, autoRun, touch);
        // After 70 frames the match is in its intro, which ButtonSkipsIntro checks is nonzero at
        // that point.
        Host.RunFrames(70);
        Press(KeyCode.LeftControl, 2);
        // start 1 with timer past 0.6 is the point at which the kick-off takes buttons. The wait
        // allows at most 600 frames.
        Assert.True(Host.RunUntil(() => game.start == 1 && game.timer > 0.6f, 600));
        return game;
    }

    // Passes off at the kick-off and waits until team 1's stick 8 has the ball.
    static Game OpenPlay()
    {
        Game game = Kickoff();
        // A 3-frame press counts as short. At the kick-off it passes from stick 9 to stick 8, as
        // Button1PassesAtKickoff checks.
        Press(KeyCode.LeftControl, 3);
        Assert.True(Host.RunUntil(() => game.hasBall == 8, 300));
        return game;
    }

    [Fact]
    public void ButtonSkipsIntro()
    {
        Game game = Match();
        Host.RunFrames(70);
        Assert.NotEqual(0, game.intro);
        Input.SetKey(KeyCode.LeftControl, true);
        Assert.True(Host.RunUntil(() => game.intro == 0, 3));
    }

    [Fact]
    public void EachOfFourLocalPlayersHasAStickOfHisOwnAtKickoff()
    {
        Game game = Kickoff(4);
        Stick[] sticks = Harness.Sticks(game);
        for (int i = 0; i < 4; i++)
        {
            // hasCtrl[i] is an index into the stick array. Each player's stick must belong to that
            // player's team and differ from the stick of every earlier player.
            Assert.Equal(PlayerProfile.Instance.playersTeam[i], sticks[game.hasCtrl[i]].team);
            for (int j = 0; j < i; j++)
                Assert.NotEqual(game.hasCtrl[j], game.hasCtrl[i]);
        }
    }

    [Fact]
    public void PossessionIsHeldWhilePaused()
    {
        Game game = OpenPlay();
        Press(KeyCode.Escape, 1);
        Assert.True(Game.IsPause());
        // stat_ball[1] is Team1's possession count, and it must not grow over 60 paused frames.
        int held = game.stat_ball[1];
        Host.RunFrames(60);
        Assert.Equal(held, game.stat_ball[1]);
    }

    [Fact]
    public void KeysRunTheControlledStick()
    {
        Game game = OpenPlay();
        Stick s = Harness.Sticks(game)[game.hasCtrl[0]];
        float x = s.pos3d.x;
        // towards his own goal, where the computer would not run with the ball
        Input.SetKey(game.side == 1 ? KeyCode.RightArrow : KeyCode.LeftArrow, true);
        Host.RunFrames(40);
        // side is 1 or -1, so multiplying by it makes movement toward the own goal positive. At
        // least 2 units of such movement are required within 40 frames.
        Assert.True((s.pos3d.x - x) * game.side > 2);
    }

    [Fact]
    public void Button1PassesAtKickoff()
    {
        Game game = Kickoff();
        // Stick 9 holds the ball at the kick-off. After the pass, kickoff is 0, getBall names the
        // receiver 8, and Team1 has one pass counted.
        Assert.Equal(9, game.hasBall);
        Press(KeyCode.LeftControl, 3);
        Assert.Equal(0, game.kickoff);
        Assert.Equal(8, game.getBall);
        Assert.Equal(1, game.stat_passes[1]);
    }

    [Fact]
    public void Button2Shoots()
    {
        Game game = OpenPlay();
        // 20 in front of the opponents' goal (team 1 defends side)
        Stick holder = Harness.Sticks(game)[8];
        // Both the position and the run target are moved, which puts the holder 20 units short of
        // the goal line at -side * HALFX.
        holder.pos3d = holder.runTo = new Vector3(-game.side * (Game.HALFX - 20), 0, 0);
        Host.RunFrames(5);
        Ball ball = Harness.Find<Ball>("Ball");
        Input.SetKey(KeyCode.DownArrow, true);   // aiming at the lower post
        Press(KeyCode.LeftAlt, 10);
        Assert.True(Host.RunUntil(() => game.stat_shots[1] == 1, 60));
        // Extends the ball's path in the x–z plane to the goal line: z + dir.z/dir.x * (lineX -
        // x). For example, with the line at -50 and the ball at x -30, z 1, dir (-2, 0, -0.2), the
        // result is 1 + 0.1 * -20 = -1.
        float z = ball.z + ball.dir.z / ball.dir.x * (-game.side * Game.HALFX - ball.x);   // where it crosses the goal line
        // Holding Down must send the shot between -GOALZ and the centre z 0.
        Assert.InRange(z, -Game.GOALZ, 0);
    }

    static Touch Finger(int id, TouchPhase phase, float x, float y)
    {
        return new Touch { fingerId = id, phase = phase, position = new Vector2(x, y) };
    }

    // The screen point whose ray through the main camera meets the ground nearest p.
    static Vector2 ScreenPoint(Game game, Vector3 p)
    {
        Vector2 best = Vector2.zero;
        float bestDist = float.MaxValue;
        // Scans the screen in 4-pixel steps, so the point found is only as exact as that grid.
        for (int x = 0; x < Screen.width; x += 4)
            for (int y = 0; y < Screen.height; y += 4)
            {
                Ray ray = game.mainCamera.ScreenPointToRay(new Vector3(x, y, 0));
                // Cuts the ray with the ground plane y = 0 at origin - direction * (origin.y /
                // direction.y). Rays pointing upward are rejected by the direction.y < 0 test on
                // the next line.
                float d = (ray.origin - ray.direction * (ray.origin.y / ray.direction.y) - p).magnitude;
                if (ray.direction.y < 0 && d < bestDist)
                {
                    bestDist = d;
                    best = new Vector2(x, y);
                }
            }
        return best;
    }

    [Fact]
    public void ShortButton1PressTakesAnotherStick()
    {
        Game game = OpenPlay();
        // Waits for hasBall 11 or above, which lies outside the range 1–10 that the newly
        // controlled stick must fall in.
        Assert.True(Host.RunUntil(() => game.hasBall >= 11, 600));
        // evalCtrl is zeroed before the press, and the short press alone is then expected to
        // change hasCtrl[0].
        game.evalCtrl = 0;
        int before = game.hasCtrl[0];
        Press(KeyCode.LeftControl, 3);
        Assert.NotEqual(before, game.hasCtrl[0]);
        Assert.InRange(game.hasCtrl[0], 1, 10);
    }

    [Fact]
    public void Button2Slides()
    {
        Game game = OpenPlay();
        Stick[] sticks = Harness.Sticks(game);
        // Also waits until the controlled stick canRun. Holding Alt must then start a slide within
        // 10 frames.
        Assert.True(Host.RunUntil(() => game.hasBall >= 11 && sticks[game.hasCtrl[0]].canRun(), 600));
        Input.SetKey(KeyCode.LeftAlt, true);
        Assert.True(Host.RunUntil(() => sticks[game.hasCtrl[0]].slide > 0, 10));
    }

    [Fact]
    public void EachLocalPlayerRunsHisStickInHisColour()
    {
        Game game = Kickoff(2);
        Stick[] sticks = Harness.Sticks(game);
        Press(KeyCode.LeftControl, 3);
        Host.RunFrames(30);
        Stick one = sticks[game.hasCtrl[0]];
        Stick two = sticks[game.hasCtrl[1]];
        Assert.True(one.team == Game.Team.Team1 && two.team == Game.Team.Team2);
        Color red = one.control.GetComponent<SpriteRenderer>().color;
        Color blue = two.control.GetComponent<SpriteRenderer>().color;
        // Player one's marker must be pure red and player two's pure blue in their r and b
        // channels.
        Assert.True(red.r == 1 && red.b == 0 && blue.b == 1 && blue.r == 0);

        float x = two.pos3d.x;
        // Axis Joy2X at -1 must carry the second player's stick at least 2 units toward negative x
        // within 40 frames.
        Input.SetAxis("Joy2X", -1);
        Host.RunFrames(40);
        Assert.True(two.pos3d.x < x - 2);
    }

    [Fact]
    public void OnScreenStickAndButtonsSteerAndPass()
    {
        Game game = Kickoff(1, false, true);
        Joypad joypad = game.joypad;
        Assert.True(joypad.showControls && joypad.joyBack.activeSelf);
        // The touch begins at (170, 170) and moves 240 pixels right. joy becomes full right (1,
        // 0), while joyFront stops at x 290, which is 120 pixels from the start.
        Input.SetTouches(new Touch[] { Finger(0, TouchPhase.Began, 170, 170) });
        Host.RunFrame();
        Input.SetTouches(new Touch[] { Finger(0, TouchPhase.Moved, 410, 170) });
        Host.RunFrame();
        Assert.Equal(new Vector2(1, 0), joypad.data[0].joy);
        Assert.Equal(290, joypad.joyFront.transform.position.x, 1);

        // a touch by button 1 passes off at the kick-off
        Input.SetTouches(new Touch[] { Finger(0, TouchPhase.Ended, 410, 170), Finger(1, TouchPhase.Began, 1000, 140) });
        Host.RunFrames(3);
        // The second finger at (1000, 140) acts as button 1. Three frames after it begins, button1
        // reads PUSH_START + 2.
        Assert.Equal(Joypad.PUSH_START + 2, joypad.data[0].button1);
        Input.SetTouches(new Touch[] { Finger(1, TouchPhase.Ended, 1000, 140) });
        Host.RunFrames(2);
        Assert.Equal(Vector2.zero, joypad.data[0].joy);
        // Ending the first finger clears joy, and ending the second releases a short press, which
        // passes to 8 at the kick-off.
        Assert.Equal(8, game.getBall);
    }

    [Fact]
    public void AutoRunPassesToATouchedStickAndShootsAtATouchedGoal()
    {
        Game game = Kickoff(1, true);
        Press(KeyCode.LeftControl, 3);
        Assert.True(Host.RunUntil(() => game.hasBall == 8, 300));
        Stick mate = Harness.Sticks(game)[6];
        Vector2 p = ScreenPoint(game, mate.pos3d);
        // With autoRun on, a tap ending on the screen point over stick 6 passes to it. The touches
        // are cleared on the next frame so the tap acts only once.
        Input.SetTouches(new Touch[] { Finger(0, TouchPhase.Ended, p.x, p.y) });
        Host.RunFrame();
        Input.SetTouches(new Touch[0]);
        Assert.True(Host.RunUntil(() => game.getBall == 6, 10));
        // 6, put 20 in front of the opponents' goal, shoots at a touch behind it
        Assert.True(Host.RunUntil(() => game.hasBall == 6, 300));
        mate.pos3d = mate.runTo = new Vector3(-game.side * (Game.HALFX - 20), 0, 0);
        Host.RunFrames(60);
        // The tap lands one unit behind the goal's depth, HALFX + GOALX + 1 from the centre on the
        // opponents' side.
        p = ScreenPoint(game, new Vector3(-game.side * (Game.HALFX + Game.GOALX + 1), 0, 0));
        Input.SetTouches(new Touch[] { Finger(0, TouchPhase.Ended, p.x, p.y) });
        Host.RunFrame();
        Input.SetTouches(new Touch[0]);
        Assert.True(Host.RunUntil(() => game.stat_shots[1] == 1, 60));
    }

    [Fact]
    public void SlideTackleFellsTheHolderWhoGetsUp()
    {
        Game game = OpenPlay();
        Stick[] sticks = Harness.Sticks(game);
        GameEngineAnimatedCharacter body = sticks[8].animatedCharacter;
        Animator animator = sticks[8].GetComponent<Animator>();
        // the holder runs into team 2's slide tackle
        Input.SetKey(game.side == 1 ? KeyCode.LeftArrow : KeyCode.RightArrow, true);
        // The holder must go down as a ragdoll within 120 frames, with a Team2 stick in a slide.
        Assert.True(Host.RunUntil(() => body.isRagdoll, 120));
        Assert.Contains(sticks, s => s.team == Game.Team.Team2 && s.slide > 0);
        Assert.False(animator.enabled);
        // While ragdolled, the Animator is off and every body part is non-kinematic, so physics
        // moves it.
        Assert.All(body.ragdollBodyParts, b => Assert.False(b.isKinematic));

        Assert.True(Host.RunUntil(() => !body.isRagdoll, 600));
        Assert.True(animator.enabled && sticks[8].standup > 0);
        Assert.All(body.ragdollBodyParts, b => Assert.True(b.isKinematic));
        // After getting up, the animator is on, standup is positive, every part is kinematic again
        // and the pelvis is back at local height 1.05.
        Assert.Equal(1.05f, body.bodyPelvis.transform.localPosition.y, 3);
    }

    [Fact]
    public void CameraFollowsTheBallAndShowsTheGoalView()
    {
        Game game = OpenPlay();
        CameraMove cam = game.mainCamera.GetComponent<CameraMove>();
        Ball ball = Harness.Find<Ball>("Ball");
        Host.RunFrames(60);
        Assert.Same(ball.gameObject, cam.follow);
        Vector3 c = cam.transform.position;
        // After 60 frames the camera follows the ball. Its z is within 3 of the ball's z plus
        // basePos.z, and its x within 15 of the ball's.
        Assert.True(Mathf.Abs(c.z - (ball.z + cam.basePos.z)) < 3 && Mathf.Abs(c.x - ball.x) < 15);

        // Moving the ball one unit past the opponents' goal line at z 0 must register a goal
        // within 5 frames.
        ball.transform.position = new Vector3(-game.side * (Game.HALFX + 1), 0.5f, 0);
        Assert.True(Host.RunUntil(() => game.goal != 0, 5));
        Host.RunFrames(120);
        Assert.Null(cam.follow);
        Camera view = ball.x > 0 ? game.cameraGoal2 : game.cameraGoal1;
        // After 120 frames the camera no longer follows and sits within 0.5 of the goal camera on
        // the ball's side.
        Assert.True((cam.transform.position - view.transform.position).magnitude < 0.5f);
    }

    [Fact]
    public void BallBouncesOffAPostAndBulgesTheBackNet()
    {
        Game game = OpenPlay();
        Ball ball = Harness.Find<Ball>("Ball");
        Rigidbody rb = ball.GetComponent<Rigidbody>();
        float dir = -game.side;
        float goalX = dir * Game.HALFX;
        // hasBall is set to -1 before each throw so that no stick counts as holding the ball.
        game.hasBall = -1;
        // The ball starts 3 units before the goal line, 1 high and 0.1 beyond GOALZ, so it meets
        // the post. A change of sign in its x velocity within 10 frames shows the bounce.
        ball.transform.position = new Vector3(goalX - dir * 3, 1, Game.GOALZ + 0.1f);
        rb.velocity = new Vector3(dir * 30, 0, 0);
        Assert.True(Host.RunUntil(() => rb.velocity.x * dir < 0, 10));
        // the post's sound (0.5 s) is over, the crowd's "auuu" (2 s) still plays
        Host.RunFrames(40);
        Assert.Equal("CrowdAuuu", GameObject.Find("One shot audio").GetComponent<AudioSource>().clip.name);

        Transform net = GameObject.Find(dir > 0 ? "GoalRight" : "GoalLeft").GetComponent<Goal>().net;
        float rest = net.position.x;
        game.hasBall = -1;
        ball.transform.position = new Vector3(goalX + dir, 1, 0);
        rb.velocity = new Vector3(dir * 20, 0, 0);
        // A ball one unit past the line must push the net more than 0.2 toward the back within 10
        // frames. After 180 frames the net must be back at rest to one decimal place.
        Assert.True(Host.RunUntil(() => (net.position.x - rest) * dir > 0.2f, 10));
        Host.RunFrames(180);
        Assert.Equal(rest, net.position.x, 1);
    }

    [Fact]
    public void RecorderKeepsTheLastSecondsOfAWholeMatch()
    {
        OpenPlay();
        // Running MAX_FRAMES + 60 frames overfills the recorder, and its size must stay capped at
        // MAX_FRAMES.
        Host.RunFrames(Recorder.MAX_FRAMES + 60);
        Assert.Equal(Recorder.MAX_FRAMES, Game.recorder.RecordSize());
    }

    [Fact]
    public void LongFrameRecordsFramesAtSixtyASecondWithWaypointsOnTheirWay()
    {
        // Builds a Recorder outside any scene. The ball is recorded with Position and Waypoint,
        // and the man with the default flags.
        Host.Reset();
        Recorder recorder = new GameObject("Recorder").AddComponent<Recorder>();
        Transform ball = new GameObject("Ball").transform;
        Transform man = new GameObject("Man").transform;
        recorder.AddObject(ball, RecordObject.RecordFlags.Position | RecordObject.RecordFlags.Waypoint);
        recorder.AddObject(man, RecordObject.RecordFlags.RecordDefaults);
        recorder.Record(0, 1 / 60f);
        recorder.RecordNextFrame();
        ball.position = man.position = new Vector3(2, 0, 0);
        // This Record call comes two sixtieths of a second after the first, and the size of 3
        // shows that a frame between the two was added.
        recorder.Record(0, 2 / 60f);
        recorder.RecordNextFrame();
        Assert.Equal(3, recorder.RecordSize());

        recorder.ShowFrame(1);
        // In the added frame, the Waypoint-recorded ball sits halfway at x 1, while the man
        // already shows x 2.
        Assert.Equal(1, ball.position.x, 3);
        Assert.Equal(2, man.position.x, 3);
        recorder.Reset();
        Assert.Equal(0, recorder.RecordSize());
    }
}
