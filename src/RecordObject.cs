using UnityEngine;

/// <summary>
/// An object the Recorder keeps: its transform and which parts of its state each frame stores.
/// </summary>
public class RecordObject
{
    [System.Flags]
    public enum RecordFlags
    {
        None = 0,
        Position = 1,
        Rotation = 2,
        Scale = 4,
        // Whether the object is active and its renderer enabled.
        Visibility = 8,
        // Its renderer's colour.
        Material = 16,
        // The position is interpolated between stored frames when shown, for fast movers.
        Waypoint = 32,
        RecordVisibility = Visibility,
        RecordMaterial = Material,
        RecordTransform = Position | Rotation | Scale,
        RecordDefaults = RecordTransform | Visibility,
    }

    /// <summary>
    /// One object's state in one frame; only the parts its flags name are used.
    /// </summary>
    public struct State
    {
        public Vector3 position;
        public Quaternion rotation;
        public Vector3 scale;
        public bool active;
        public bool visible;
        public Color color;
    }

    public Transform transform;
    public RecordFlags flags;
    Renderer renderer;

    public RecordObject(Transform transform, RecordFlags flags)
    {
        this.transform = transform;
        this.flags = flags;
        renderer = transform.GetComponent<Renderer>();
    }

    public bool Has(RecordFlags flag)
    {
        return (flags & flag) != 0;
    }

    /// <summary>
    /// Local values are kept, so parents and children can be put back in any order.
    /// </summary>
    public State Capture()
    {
        State s = new State();
        s.position = transform.localPosition;
        s.rotation = transform.localRotation;
        s.scale = transform.localScale;
        s.active = transform.gameObject.activeSelf;
        if (renderer != null)
        {
            s.visible = renderer.enabled;
            // Reading a material's colour gives the renderer its own copy, so only when it is kept.
            if (Has(RecordFlags.Material))
                s.color = GetColor();
        }
        return s;
    }

    public void Apply(State s)
    {
        if (Has(RecordFlags.Position))
            transform.localPosition = s.position;
        if (Has(RecordFlags.Rotation))
            transform.localRotation = s.rotation;
        if (Has(RecordFlags.Scale))
            transform.localScale = s.scale;
        if (Has(RecordFlags.Visibility))
        {
            transform.gameObject.SetActive(s.active);
            if (renderer != null)
                renderer.enabled = s.visible;
        }
        if (Has(RecordFlags.Material) && renderer != null)
            SetColor(s.color);
    }

    // A sprite's tint is its SpriteRenderer's colour (the control circles and arrows), other
    // renderers are coloured through their material.
    Color GetColor()
    {
        SpriteRenderer sprite = renderer as SpriteRenderer;
        if (sprite != null)
            return sprite.color;
        return renderer.material.color;
    }

    void SetColor(Color color)
    {
        SpriteRenderer sprite = renderer as SpriteRenderer;
        if (sprite != null)
            sprite.color = color;
        else
            renderer.material.color = color;
    }
}
