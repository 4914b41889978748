using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The match's parts at work in the "Game" scene: input slots, camera, characters, goal nets and
/// the replay recorder. Ctrl is button 1 and Alt button 2 of the keyboard's slot.
/// </summary>
public class MatchTests
{
    static Game Match(int players = 1, bool autoRun = false, bool touch = false)
    {
        Harness.Start("Game");
        Input.touchSupported = touch;
        PlayerProfile pp = PlayerProfile.Instance;
        pp.selectedGameModeDefinition = pp.gameModeDefinitions.Find(x => x.name == "QuickGame");
        pp.time = 0;
        pp.level = 1;
        pp.autoRun = autoRun;
        pp.players = players;
        for (int i = 0; i < 4; i++)
            pp.playersTeam[i] = i >= players ? Game.Team.NotSet : (i % 2 == 0 ? Game.Team.Team1 : Game.Team.Team2);
        Application.LoadLevel("Game");
        Host.RunFrames(2);
        return Harness.Find<Game>("Game");
    }

    // Game reads the slot before Joypad updates it, so a release acts in the second frame after.
    static void Press(KeyCode key, int frames)
    {
        Input.SetKey(key, true);
        Host.RunFrames(frames);
        Input.SetKey(key, false);
        Host.RunFrames(2);
    }

    // Skips the intro with a button and waits until the kick-off takes buttons.
    static Game Kickoff(int players = 1, bool autoRun = false, bool touch = false)
    {
        Game game = Match(players, autoRun, touch);
        Host.RunFrames(70);
        Press(KeyCode.LeftControl, 2);
        Assert.True(Host.RunUntil(() => game.start == 1 && game.timer > 0.6f, 600));
        return game;
    }

    // Passes off at the kick-off and waits until team 1's stick 8 has the ball.
    static Game OpenPlay()
    {
        Game game = Kickoff();
        Press(KeyCode.LeftControl, 3);
        Assert.True(Host.RunUntil(() => game.hasBall == 8, 300));
        return game;
    }

    static Stick[] Sticks(Game game)
    {
        return (Stick[])typeof(Game).GetField("stick", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game);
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
    public void KeysRunTheControlledStick()
    {
        Game game = OpenPlay();
        Stick s = Sticks(game)[game.hasCtrl[0]];
        float x = s.pos3d.x;
        Input.SetKey(KeyCode.LeftArrow, true);
        Host.RunFrames(40);
        Assert.True(s.pos3d.x < x - 2, "left " + x + " -> " + s.pos3d.x);
        Input.SetKey(KeyCode.LeftArrow, false);
        x = s.pos3d.x;
        Input.SetKey(KeyCode.RightArrow, true);
        Host.RunFrames(40);
        Assert.True(s.pos3d.x > x + 2, "right " + x + " -> " + s.pos3d.x);
    }

    [Fact]
    public void Button1PassesAtKickoff()
    {
        Game game = Kickoff();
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
        // the holder is put 20 in front of the opponents' goal (team 1 defends side)
        Stick holder = Sticks(game)[8];
        holder.pos3d = holder.runTo = new Vector3(-game.side * (Game.HALFX - 20), 0, 0);
        Host.RunFrames(5);
        Assert.Equal(8, game.hasBall);
        Press(KeyCode.LeftAlt, 10);
        Assert.True(Host.RunUntil(() => game.stat_shots[1] == 1, 60));
    }

    static Touch Finger(int id, TouchPhase phase, float x, float y)
    {
        Touch t = new Touch();
        t.fingerId = id;
        t.phase = phase;
        t.position = new Vector2(x, y);
        return t;
    }

    // The screen point whose ray through the main camera meets the ground nearest p.
    static Vector2 ScreenPoint(Game game, Vector3 p)
    {
        Vector2 best = Vector2.zero;
        float bestDist = float.MaxValue;
        for (int x = 0; x < Screen.width; x += 4)
        {
            for (int y = 0; y < Screen.height; y += 4)
            {
                Ray ray = game.mainCamera.ScreenPointToRay(new Vector3(x, y, 0));
                if (ray.direction.y >= 0)
                    continue;
                Vector3 hit = ray.origin - ray.direction * (ray.origin.y / ray.direction.y);
                float d = (hit - p).magnitude;
                if (d < bestDist)
                {
                    bestDist = d;
                    best = new Vector2(x, y);
                }
            }
        }
        return best;
    }

    [Fact]
    public void ShortButton1PressTakesAnotherStick()
    {
        Game game = OpenPlay();
        Assert.True(Host.RunUntil(() => game.hasBall >= 11, 600));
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
        Assert.True(Host.RunUntil(() => game.hasBall >= 11, 600));
        Input.SetKey(KeyCode.LeftAlt, true);
        Ball ball = Harness.Find<Ball>("Ball");
        for (int i = 0; i < 20; i++) { Host.RunFrame(); Stick c = Sticks(game)[game.hasCtrl[0]]; System.Console.WriteLine("f" + i + " b2=" + game.joypad.data[0].button2 + " ctrl=" + game.hasCtrl[0] + " hasBall=" + game.hasBall + " slide=" + c.slide + " canRun=" + c.canRun() + " fly=" + ball.flyTime + " speed=" + ball.speed); }
        Assert.True(Host.RunUntil(() => Sticks(game)[game.hasCtrl[0]].slide > 0, 10));
    }

    [Fact]
    public void EachLocalPlayerRunsHisStickInHisColour()
    {
        Game game = Kickoff(2);
        Stick[] sticks = Sticks(game);
        Stick one = sticks[game.hasCtrl[0]];
        Stick two = sticks[game.hasCtrl[1]];
        Assert.Equal(Game.Team.Team1, one.team);
        Assert.Equal(Game.Team.Team2, two.team);
        Press(KeyCode.LeftControl, 3);
        Host.RunFrames(30);
        two = sticks[game.hasCtrl[1]];
        Color red = one.control.GetComponent<SpriteRenderer>().color;
        Color blue = two.control.GetComponent<SpriteRenderer>().color;
        Assert.True(red.r == 1 && red.b == 0 && blue.b == 1 && blue.r == 0, red + " " + blue);

        float x = two.pos3d.x;
        Input.SetAxis("Joy2X", -1);
        Host.RunFrames(40);
        Assert.True(two.pos3d.x < x - 2, x + " -> " + two.pos3d.x);
    }

    [Fact]
    public void OnScreenStickAndButtonsSteerAndPass()
    {
        Game game = Kickoff(1, false, true);
        Joypad joypad = game.joypad;
        Assert.True(joypad.showControls && joypad.joyBack.activeSelf);
        Input.SetTouches(new Touch[] { Finger(0, TouchPhase.Began, 170, 170) });
        Host.RunFrame();
        Input.SetTouches(new Touch[] { Finger(0, TouchPhase.Moved, 410, 170) });
        Host.RunFrame();
        Assert.Equal(new Vector2(1, 0), joypad.data[0].joy);
        Assert.Equal(290, joypad.joyFront.transform.position.x, 1);

        // a touch by button 1 passes off at the kick-off
        Input.SetTouches(new Touch[] { Finger(0, TouchPhase.Ended, 410, 170), Finger(1, TouchPhase.Began, 1000, 140) });
        Host.RunFrames(3);
        Assert.Equal(Joypad.PUSH_START + 2, joypad.data[0].button1);
        Input.SetTouches(new Touch[] { Finger(1, TouchPhase.Ended, 1000, 140) });
        Host.RunFrames(2);
        Assert.Equal(Vector2.zero, joypad.data[0].joy);
        Assert.Equal(8, game.getBall);
    }

    [Fact]
    public void AutoRunPassesToATouchedStickAndShootsAtATouchedGoal()
    {
        Game game = Kickoff(1, true);
        Press(KeyCode.LeftControl, 3);
        Assert.True(Host.RunUntil(() => game.hasBall == 8, 300));
        Stick mate = Sticks(game)[6];
        Vector2 p = ScreenPoint(game, mate.pos3d);
        Input.SetTouches(new Touch[] { Finger(0, TouchPhase.Ended, p.x, p.y) });
        Host.RunFrame();
        Input.SetTouches(new Touch[0]);
        Assert.True(Host.RunUntil(() => game.getBall == 6 || game.hasBall == 6, 60));

        Assert.True(Host.RunUntil(() => game.hasBall == 6, 300));
        p = ScreenPoint(game, new Vector3(-game.side * (Game.HALFX + 1), 0, 0));
        Input.SetTouches(new Touch[] { Finger(0, TouchPhase.Ended, p.x, p.y) });
        Host.RunFrame();
        Input.SetTouches(new Touch[0]);
        Assert.True(Host.RunUntil(() => game.stat_shots[1] == 1, 60));
    }
}
