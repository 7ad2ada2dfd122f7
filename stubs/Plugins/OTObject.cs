// Stand-in for the Orthello 2D framework: sprite objects kept on the transform (position, size, depth) and renderer (visible).
using UnityEngine;

public class OTObject : MonoBehaviour
{
    public delegate void ObjectDelegate(OTObject owner);

    /// <summary>
    /// Called by OT when this is the topmost input object under the pointer while the button goes
    /// down, is held or goes up.
    /// </summary>
    public ObjectDelegate onInput;
    public bool registerInput;
    [SerializeField] private float _alpha = 1f;
    [SerializeField] private Color _tintColor = Color.white;

    protected virtual void Awake()
    {
        EnsureRenderer();
    }

    private Renderer EnsureRenderer()
    {
        var r = GetComponent<Renderer>();
        return r != null ? r : gameObject.AddComponent<Renderer>();
    }

    public Vector2 position
    {
        get { return new Vector2(transform.position.x, transform.position.y); }
        set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
    }

    public Vector2 size
    {
        get { return new Vector2(transform.localScale.x, transform.localScale.y); }
        set { transform.localScale = new Vector3(value.x, value.y, transform.localScale.z); }
    }

    /// <summary>Lower depth is nearer the viewer; kept in transform.position.z.</summary>
    public int depth
    {
        get { return Mathf.RoundToInt(transform.position.z); }
        set { transform.position = new Vector3(transform.position.x, transform.position.y, value); }
    }

    public float rotation
    {
        get { return transform.eulerAngles.z; }
        set { transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, value); }
    }

    public bool visible
    {
        get { var r = GetComponent<Renderer>(); return r != null && r.enabled; }
        set { EnsureRenderer().enabled = value; }
    }

    /// <summary>Opacity 0..1, also the alpha of tintColor.</summary>
    public float alpha
    {
        get { return _alpha; }
        set { _alpha = value; _tintColor.a = value; }
    }

    /// <summary>Setting the tint changes its colour only; the opacity stays with alpha.</summary>
    public Color tintColor
    {
        get { return _tintColor; }
        set { _tintColor = new Color(value.r, value.g, value.b, _alpha); }
    }
}

public class OTSprite : OTObject
{
    public Texture image;
}

public class OTTextSprite : OTSprite
{
    public string text = "";
}

public class OTScale9Sprite : OTSprite
{
}

public class OTAnimatingSprite : OTSprite
{
    public int framesCount = 1;
    public float framesPerSecond = 10;
    public bool playOnStart;
    /// <summary>Called when a Play() run reaches its last frame.</summary>
    public ObjectDelegate onAnimationFinish;
    [SerializeField] private int _frameIndex;
    private bool playing;
    private float playTime;

    public int frameIndex { get { return _frameIndex; } }

    void Start()
    {
        if (playOnStart)
            Play();
    }

    public void Play()
    {
        playing = true;
        playTime = 0f;
        _frameIndex = 0;
    }

    public void ShowFrame(int index)
    {
        playing = false;
        _frameIndex = index;
    }

    void Update()
    {
        if (!playing)
            return;
        playTime += Time.deltaTime;
        int frame = (int)(playTime * framesPerSecond);
        if (frame < framesCount)
        {
            _frameIndex = frame;
            return;
        }
        playing = false;
        _frameIndex = framesCount - 1;
        if (onAnimationFinish != null)
            onAnimationFinish(this);
    }
}

/// <summary>An easing curve handle; OTTimeCyclePart stores one.</summary>
public class OTEase
{
}
