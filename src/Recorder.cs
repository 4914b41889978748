using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The replay recorder ("Recorder" in the match scene). Game registers objects once, opens a frame
/// with Record in Update and fills it with RecordNextFrame in LateUpdate. Frames are kept at 60 a
/// second of play in a ring of the last MAX_SECONDS, so a whole match stays within a fixed amount
/// of memory.
/// </summary>
public class Recorder : MonoBehaviour
{
    public const int FRAMES_PER_SECOND = 60;
    public const int MAX_SECONDS = 20;
    public const int MAX_FRAMES = FRAMES_PER_SECOND * MAX_SECONDS;

    class Sound
    {
        public AudioClip clip;
        public float volume;
    }

    class Frame
    {
        public RecordObject.State[] states;
        public List<Sound> sounds = new List<Sound>();
    }

    List<RecordObject> objects = new List<RecordObject>();
    Frame[] frames = new Frame[MAX_FRAMES];
    int first;          // ring index of the oldest frame
    int count;
    int opened;         // frames opened by Record and not yet filled
    float frameTime;    // recorded time not yet making a whole frame, in frames
    List<Sound> pendingSounds = new List<Sound>();
    RecordObject.State[] current;
    RecordObject.State[] last;  // the states last stored, to interpolate waypoints from
    bool hasLast;
    RecordObject.State[] saved;

    public void AddObject(Transform t, RecordObject.RecordFlags flags)
    {
        objects.Add(new RecordObject(t, flags));
    }

    /// <summary>
    /// The sound goes into the next frame stored.
    /// </summary>
    public void RecordAudioClip(AudioClip clip, float volume)
    {
        Sound sound = new Sound();
        sound.clip = clip;
        sound.volume = volume;
        pendingSounds.Add(sound);
    }

    /// <summary>
    /// Opens as many frames as deltaTime covers at 60 a second: none for a short game frame, more
    /// than one for a long one.
    /// </summary>
    public void Record(float time, float deltaTime)
    {
        frameTime += deltaTime * FRAMES_PER_SECOND;
        // The small margin keeps 1/60 s from counting as slightly less than one frame.
        opened = (int)(frameTime + 0.001f);
        frameTime -= opened;
    }

    public void RecordNextFrame()
    {
        if (opened == 0)
            return;

        if (current == null || current.Length != objects.Count)
        {
            current = new RecordObject.State[objects.Count];
            last = new RecordObject.State[objects.Count];
            hasLast = false;
        }
        for (int i = 0; i < objects.Count; i++)
            current[i] = objects[i].Capture();

        for (int k = 1; k <= opened; k++)
        {
            Frame frame = NextFrame();
            for (int i = 0; i < objects.Count; i++)
            {
                frame.states[i] = current[i];
                // The frames between two game frames see a waypoint object on its way.
                if (k < opened && hasLast && objects[i].Has(RecordObject.RecordFlags.Waypoint))
                    frame.states[i].position = Vector3.Lerp(last[i].position, current[i].position, (float)k / opened);
            }
            if (k == opened)
            {
                frame.sounds.AddRange(pendingSounds);
                pendingSounds.Clear();
            }
        }
        opened = 0;

        RecordObject.State[] swap = last;
        last = current;
        current = swap;
        hasLast = true;
    }

    // Takes the slot after the newest frame, dropping the oldest when the ring is full.
    Frame NextFrame()
    {
        int index;
        if (count < MAX_FRAMES)
        {
            index = (first + count) % MAX_FRAMES;
            count++;
        }
        else
        {
            index = first;
            first = (first + 1) % MAX_FRAMES;
        }
        Frame frame = frames[index];
        if (frame == null)
        {
            frame = new Frame();
            frames[index] = frame;
        }
        if (frame.states == null || frame.states.Length != objects.Count)
            frame.states = new RecordObject.State[objects.Count];
        frame.sounds.Clear();
        return frame;
    }

    public int RecordSize()
    {
        return count;
    }

    /// <summary>
    /// Puts every registered object into the state of frame (0 is the oldest kept) and plays the
    /// sounds recorded with it.
    /// </summary>
    public void ShowFrame(int frame)
    {
        Frame f = frames[(first + frame) % MAX_FRAMES];
        for (int i = 0; i < objects.Count; i++)
            objects[i].Apply(f.states[i]);
        foreach (Sound sound in f.sounds)
            AudioSource.PlayClipAtPoint(sound.clip, Vector3.zero, sound.volume);
    }

    public void SaveObjects()
    {
        saved = new RecordObject.State[objects.Count];
        for (int i = 0; i < objects.Count; i++)
            saved[i] = objects[i].Capture();
    }

    public void RestoreObjects()
    {
        for (int i = 0; i < objects.Count; i++)
            objects[i].Apply(saved[i]);
    }

    /// <summary>
    /// Drops the recorded frames and sounds; the registered objects stay.
    /// </summary>
    public void Reset()
    {
        first = 0;
        count = 0;
        opened = 0;
        frameTime = 0;
        hasLast = false;
        pendingSounds.Clear();
    }
}
