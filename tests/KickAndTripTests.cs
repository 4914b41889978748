/*
 * Starts the Game scene directly without a menu and lets 70 frames pass. It then checks the volume
 * of a shot's kick sound, both live and as replayed from the recorder, and that a tripped stick
 * never sinks more than 0.25 below the pitch.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The kick's volume and the tripped player's fall, in a quick game started without a menu.
public class KickAndTripTests
{
    [Fact]
    public void ShotRecordsItsKickAtThePowersVolume()
    {
        Harness.Start("Game");
        Host.RunFrames(70);
        Ball ball = Harness.Find<Ball>("Ball");
        ball.shotTo(-45, 0, 0.5f);
        Host.RunFrame();
        // Showing the last recorded frame plays that frame's kick again. The test therefore
        // expects two sources with the kick clip, both at the shot's power of 0.5.
        Game.recorder.ShowFrame(Game.recorder.RecordSize() - 1);
        AudioSource[] kicks = Object.FindObjectsOfType<AudioSource>().Where(a => a.clip == ball.audioClipBallKick).ToArray();
        Assert.Equal(2, kicks.Length);
        Assert.All(kicks, a => Assert.Equal(0.5f, a.volume));
    }

    [Fact]
    public void TrippedStickStaysAboveThePitch()
    {
        Harness.Start("Game");
        Host.RunFrames(70);
        Game game = Harness.Find<Game>("Game");
        Stick stick = Harness.Sticks(game)[5];
        // doTrip does not always leave trip at 1, so trip is cleared and the call repeated until
        // it does.
        while (stick.trip != 1)
        {
            stick.trip = 0;
            stick.doTrip();
        }
        float lowest = 0;
        // Watches the fall for at most 60 frames, or until trip leaves 1, keeping the lowest
        // height reached.
        for (int i = 0; i < 60 && stick.trip == 1; i++)
        {
            Host.RunFrame();
            lowest = Mathf.Min(lowest, stick.pos3d.y);
        }
        Assert.True(lowest > -0.25f, "sank to " + lowest);
    }
}
