using UnityEngine;

/// <summary>
/// One of Joypad's five input slots: the stick direction and the states of its two buttons
/// (button 1 passes or switches player, button 2 shoots or slides; button 0 in the calls below
/// means either). A button's state is 0 while up, Joypad.PUSH_START in the frame it goes down,
/// higher while it stays down and Joypad.PUSH_END in the frame after it comes up. Game may write
/// PUSH_END itself as a virtual release; the next UpdateData clears it.
/// </summary>
[System.Serializable]
public class JoypadData
{
    // 0 to 3 a local player, -1 the computer.
    public int indexPlayer;
    // The Joypad drawing the on-screen controls, set on slot 0 only.
    public Joypad joypadVisuals;
    public int button1;
    public int button2;
    public Vector2 joy;
    // Seconds of the current or last press.
    public float buttonPressTime;

    // Whether each button was down at the last read, so a press starts only when it goes down.
    bool down1;
    bool down2;
    // The touch steering the on-screen stick, -1 when none, and where it began.
    int stickFinger = -1;
    Vector2 stickStart;

    public void Reset()
    {
        button1 = 0;
        button2 = 0;
        joy = Vector2.zero;
        buttonPressTime = 0;
    }

    public void UpdateData()
    {
        Vector2 newJoy = Vector2.zero;
        bool new1 = false;
        bool new2 = false;

        if (indexPlayer >= 0 && (joypadVisuals == null || !joypadVisuals.ignoreInput))
        {
            GameEngineInput input = GameEngineSingleton<GameEngineInput>.Instance;
            newJoy = input.GetJoy(indexPlayer);
            new1 = input.GetButton(indexPlayer, 1);
            new2 = input.GetButton(indexPlayer, 2);
            if (joypadVisuals != null && joypadVisuals.showControls)
                ReadOnScreenControls(input.touches, ref newJoy, ref new1, ref new2);
        }
        if (joypadVisuals != null)
            ShowOnScreenControls(newJoy);

        joy = newJoy;
        bool started = (new1 && !down1) || (new2 && !down2);
        button1 = NextState(button1, new1, down1);
        button2 = NextState(button2, new2, down2);
        down1 = new1;
        down2 = new2;

        if (started)
            buttonPressTime = 0;
        if (button1 > 0 || button2 > 0)
            buttonPressTime += Time.deltaTime;
    }

    /// <summary>
    /// Forgets the button's press (0 both); one still held counts again only after it is let go.
    /// </summary>
    public void ButtonReset(int button)
    {
        if (button != 2)
            button1 = 0;
        if (button != 1)
            button2 = 0;
    }

    /// <summary>
    /// The button is down (from the frame it went down on).
    /// </summary>
    public bool ButtonPush(int button)
    {
        return Check(button, state => state > 0);
    }

    /// <summary>
    /// The button went down this frame.
    /// </summary>
    public bool ButtonPushStart(int button)
    {
        return Check(button, state => state == Joypad.PUSH_START);
    }

    /// <summary>
    /// The button is held on from an earlier frame.
    /// </summary>
    public bool ButtonPushAfterStart(int button)
    {
        return Check(button, state => state > Joypad.PUSH_START);
    }

    /// <summary>
    /// The button came up (or was released by Game).
    /// </summary>
    public bool ButtonPushEnd(int button)
    {
        return Check(button, state => state == Joypad.PUSH_END);
    }

    bool Check(int button, System.Func<int, bool> test)
    {
        return (button != 2 && test(button1)) || (button != 1 && test(button2));
    }

    // A button held through ButtonReset stays 0 until it is let go and pressed again.
    static int NextState(int state, bool down, bool wasDown)
    {
        if (down && !wasDown)
            return Joypad.PUSH_START;
        if (down)
            return state > 0 ? state + 1 : 0;
        return state > 0 ? Joypad.PUSH_END : 0;
    }

    // A touch that began on the left half of the screen steers like a stick from where it began;
    // a touch on the right half presses the nearer button.
    void ReadOnScreenControls(Touch[] touches, ref Vector2 newJoy, ref bool new1, ref bool new2)
    {
        bool stickHeld = false;
        foreach (Touch touch in touches)
        {
            bool lifted = touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled;
            if (touch.fingerId == stickFinger)
            {
                if (lifted)
                    continue;
                stickHeld = true;
                Vector2 drag = (touch.position - stickStart) / StickRadius();
                newJoy = drag.magnitude > 1 ? drag.normalized : drag;
            }
            else if (touch.phase == TouchPhase.Began && touch.position.x < Screen.width * 0.5f)
            {
                stickFinger = touch.fingerId;
                stickStart = touch.position;
                stickHeld = true;
            }
            else if (!lifted && touch.position.x >= Screen.width * 0.5f)
            {
                float d1 = Vector2.Distance(touch.position, joypadVisuals.button1go.transform.position);
                float d2 = Vector2.Distance(touch.position, joypadVisuals.button2go.transform.position);
                if (d1 <= d2)
                    new1 = true;
                else
                    new2 = true;
            }
        }
        if (!stickHeld)
            stickFinger = -1;
    }

    // The on-screen stick's radius in pixels: half its back's width.
    float StickRadius()
    {
        return joypadVisuals.joyBack.GetComponent<RectTransform>().rect.width * 0.5f;
    }

    void ShowOnScreenControls(Vector2 newJoy)
    {
        bool show = joypadVisuals.showControls;
        joypadVisuals.joyBack.SetActive(show);
        joypadVisuals.joyFront.SetActive(show);
        if (show)
            joypadVisuals.joyFront.transform.position = joypadVisuals.joyBack.transform.position + (Vector3)(newJoy * StickRadius());
    }
}
