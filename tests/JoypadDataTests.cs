/*
 * Drives one JoypadData slot frame by frame with simulated keys and checks how each button's value
 * moves from start through hold and end back to idle, and how ButtonReset silences one button or
 * both. Each test first clears the host through Slot. It then alternates Host.RunFrame with
 * UpdateData through Frame, so a key change shows in the slot only after the next Frame call.
 */
using UnityEngine;
using Xunit;

// The button states of one input slot read from the keyboard (Ctrl button 1, Alt button 2).
public class JoypadDataTests
{
    /// <summary>
    /// Host.Reset clears all input first, so no key set by an earlier test is still held.
    /// indexPlayer 0 reads the keyboard, and -1 is the computer's slot.
    /// </summary>
    static JoypadData Slot(int indexPlayer = 0)
    {
        Host.Reset();
        return new JoypadData { indexPlayer = indexPlayer };
    }

    /// <summary>
    /// The host frame runs before UpdateData so that the slot samples the input of the frame just
    /// run.
    /// </summary>
    static void Frame(JoypadData d, int frames = 1)
    {
        for (int i = 0; i < frames; i++)
        {
            Host.RunFrame();
            d.UpdateData();
        }
    }

    [Fact]
    public void PressHoldAndRelease()
    {
        JoypadData d = Slot();
        Input.SetKey(KeyCode.LeftControl, true);
        Frame(d);
        // After one held frame, button1 is exactly PUSH_START. ButtonPush reports true for button
        // 1 and for 0 (either button), but not for the idle button 2.
        Assert.Equal(Joypad.PUSH_START, d.button1);
        Assert.True(d.ButtonPushStart(1) && d.ButtonPushStart(0) && d.ButtonPush(1));
        Assert.False(d.ButtonPushAfterStart(0) || d.ButtonPush(2));

        Frame(d, 2);
        // Two more held frames raise button1 above PUSH_START, which counts as held after the
        // start rather than as a start.
        Assert.True(d.button1 > Joypad.PUSH_START);
        Assert.True(d.ButtonPushAfterStart(1) && d.ButtonPush(0));
        Assert.False(d.ButtonPushStart(0));

        Input.SetKey(KeyCode.LeftControl, false);
        Frame(d);
        Assert.Equal(Joypad.PUSH_END, d.button1);
        Assert.True(d.ButtonPushEnd(1) && d.ButtonPushEnd(0));
        Assert.False(d.ButtonPushEnd(2) || d.ButtonPush(0));
        // The press lasted three Frame calls. buttonPressTime keeps its value through the
        // following idle frame as well, when button1 drops to 0.
        Assert.Equal(0.05f, d.buttonPressTime, 3);

        Frame(d);
        Assert.Equal(0, d.button1);
        Assert.Equal(0.05f, d.buttonPressTime, 3);
    }

    [Fact]
    public void ComputerSlotReadsNoDeviceAndClearsAVirtualRelease()
    {
        JoypadData d = Slot(-1);
        Input.SetKey(KeyCode.LeftAlt, true);
        Input.SetKey(KeyCode.RightArrow, true);
        // PUSH_END is written by hand as a release that came from no device. One update must clear
        // it, and the Alt and arrow keys held meanwhile must not reach this slot.
        d.button1 = Joypad.PUSH_END;
        Assert.True(d.ButtonPushEnd(0));
        Frame(d);
        Assert.False(d.ButtonPushEnd(0) || d.ButtonPush(0));
        Assert.Equal(Vector2.zero, d.joy);
    }

    [Fact]
    public void ResetOfOneButtonLeavesTheOther()
    {
        JoypadData d = Slot();
        Input.SetKey(KeyCode.LeftControl, true);
        Input.SetKey(KeyCode.LeftAlt, true);
        Frame(d, 2);
        // After two held frames, ButtonReset(1) zeroes button 1 only, and button 2 still counts as
        // held after its start.
        d.ButtonReset(1);
        Assert.Equal(0, d.button1);
        Assert.True(d.ButtonPushAfterStart(2));

        // Held on, the reset button does not start again; let go, it ends with no release.
        Frame(d, 2);
        Assert.Equal(0, d.button1);
        Input.SetKey(KeyCode.LeftControl, false);
        Frame(d);
        Assert.False(d.ButtonPushEnd(1));

        Input.SetKey(KeyCode.LeftControl, true);
        // Only after the key is let go and pressed again does button 1 report a fresh start.
        Frame(d);
        Assert.True(d.ButtonPushStart(1));
    }

    [Fact]
    public void ResetOfBothButtons()
    {
        JoypadData d = Slot();
        Input.SetKey(KeyCode.LeftControl, true);
        Input.SetKey(KeyCode.LeftAlt, true);
        Frame(d);
        // Reset 0 covers both buttons, so neither their hold nor their release is reported.
        d.ButtonReset(0);
        Assert.False(d.ButtonPush(0));
        Input.SetKey(KeyCode.LeftControl, false);
        Input.SetKey(KeyCode.LeftAlt, false);
        Frame(d);
        Assert.False(d.ButtonPushEnd(0));
        Assert.Equal(0, d.button1 + d.button2);
    }
}
