// Stand-in for the third-party iTween tweening library (global namespace). Every tween is an iTween
// component on its target that advances by Time.deltaTime in its Update, so it runs with PlayerLoop.Step.
// The argument table is copied on entry and numbers of any type are read as floats. A tween honours
// "time" (1 s), "delay", "easetype" (easeOutExpo), "islocal", "space" (Self) and its kind's own keys
// ("position"/"rotation"/"scale" or "x"/"y"/"z", "amount", "from"/"to", "color", "alpha", "volume",
// "pitch", "looktarget", "audioclip"), and calls back "onstart", "onupdate" and "oncomplete" with
// SendMessage to the "...target" GameObject (the tweened one by default), passing the "...params" value
// (ValueTo's onupdate passes the current value). The ...Update functions, meant to be called every frame, move
// one step of Time.deltaTime / "time" toward their end. Drawing helpers draw nothing, as nothing is drawn.
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

public class iTween : MonoBehaviour
{
    /// <summary>
    /// Only these eleven ease types exist here. iTween's own EaseType also has cubic, quart, quint,
    /// circ, back, bounce, spring and punch curves, and the in and in-out elastic ones. Any of
    /// those names given as a string makes Enum.Parse throw here, where iTween accepts them.
    /// </summary>
    public enum EaseType
    {
        linear, easeInQuad, easeOutQuad, easeInOutQuad, easeInSine, easeOutSine, easeInOutSine,
        easeInExpo, easeOutExpo, easeInOutExpo, easeOutElastic,
    }

    public float time = 1f;
    public bool isPaused;

    Hashtable m_Args;
    float m_Delay;
    float m_Elapsed;
    EaseType m_Ease = EaseType.easeOutExpo;
    Func<iTween, Func<float, object>> m_Begin;
    Func<float, object> m_Apply;
    bool m_Begun;
    static GameObject s_CameraFade;

    void Configure(Hashtable args, Func<iTween, Func<float, object>> begin)
    {
        m_Args = new Hashtable(args);
        m_Begin = begin;
        // Only "time" sets a tween's length here. iTween also accepts "speed" in its place, and
        // this stub does not read that key.
        time = Number("time", 1f);
        m_Delay = Number("delay", 0f);
        object ease = m_Args["easetype"];
        if (ease != null) m_Ease = ease is EaseType e ? e : (EaseType)Enum.Parse(typeof(EaseType), ease.ToString(), true);
    }

    static void Launch(GameObject target, Hashtable args, Func<iTween, Func<float, object>> begin) =>
        target.AddComponent<iTween>().Configure(args, begin);

    /// <summary>One step toward the end for the ...Update functions: an argument holder that is never added as a component.</summary>
    static void Nudge(GameObject target, Hashtable args, Func<iTween, Func<float, object>> begin)
    {
        var step = (iTween)PlayerLoop.Construct(target, typeof(iTween));
        step.Configure(args, begin);
        begin(step)(step.time > 0f ? Mathf.Clamp01(Time.deltaTime / step.time) : 1f);
    }

    void Update()
    {
        if (isPaused) return;
        // Scaled Time.deltaTime is always used here. iTween also honours an "ignoretimescale" key,
        // which runs a tween on real time, and this stub does not read it.
        m_Elapsed += Time.deltaTime;
        if (!m_Begun)
        {
            if (m_Elapsed < m_Delay) return;
            m_Begun = true;
            m_Apply = m_Begin(this);
            Callback("onstart", null);
        }
        // Allowing for the rounding of summed frame times.
        float percent = time > 0f ? Mathf.Clamp01((m_Elapsed - m_Delay + 1e-5f) / time) : 1f;
        Callback("onupdate", m_Apply(Ease(m_Ease, percent)));
        // A tween always ends after one run here. iTween honours a "looptype" key with loop and
        // pingPong, and this stub does not read it, so nothing repeats.
        if (percent < 1f) return;
        Callback("oncomplete", null);
        Destroy(this);
    }

    void Callback(string name, object value)
    {
        if (!(m_Args[name] is string method)) return;
        GameObject receiver = m_Args[name + "target"] as GameObject ?? gameObject;
        receiver.SendMessage(method, value ?? m_Args[name + "params"]);
    }

    static float Ease(EaseType ease, float t)
    {
        switch (ease)
        {
            case EaseType.easeInQuad: return t * t;
            case EaseType.easeOutQuad: return t * (2f - t);
            case EaseType.easeInOutQuad: return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
            case EaseType.easeInSine: return 1f - Mathf.Cos(t * Mathf.PI / 2f);
            case EaseType.easeOutSine: return Mathf.Sin(t * Mathf.PI / 2f);
            case EaseType.easeInOutSine: return (1f - Mathf.Cos(t * Mathf.PI)) / 2f;
            case EaseType.easeInExpo: return t <= 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
            case EaseType.easeOutExpo: return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
            case EaseType.easeInOutExpo: return t <= 0f || t >= 1f ? t : t < 0.5f ? Mathf.Pow(2f, 20f * t - 10f) / 2f : 1f - Mathf.Pow(2f, 10f - 20f * t) / 2f;
            case EaseType.easeOutElastic: return t <= 0f || t >= 1f ? t : Mathf.Pow(2f, -10f * t) * Mathf.Sin((t - 0.075f) * 2f * Mathf.PI / 0.3f) + 1f;
            default: return t;
        }
    }

    /// <summary>Between two values of one kind, unclamped, so that elastic eases overshoot.</summary>
    static object Mix(object a, object b, float t)
    {
        switch (a)
        {
            case Vector3 v: return v + ((Vector3)b - v) * t;
            case Vector2 v: var w = (Vector2)b; return new Vector2(v.x + (w.x - v.x) * t, v.y + (w.y - v.y) * t);
            case Color c: var d = (Color)b; return new Color(c.r + (d.r - c.r) * t, c.g + (d.g - c.g) * t, c.b + (d.b - c.b) * t, c.a + (d.a - c.a) * t);
            case Rect r: var s = (Rect)b; return new Rect(r.x + (s.x - r.x) * t, r.y + (s.y - r.y) * t, r.width + (s.width - r.width) * t, r.height + (s.height - r.height) * t);
            case Quaternion q: return Quaternion.Slerp(q, (Quaternion)b, t);
            default: float x = Convert.ToSingle(a); return x + (Convert.ToSingle(b) - x) * t;
        }
    }

    float Number(string key, float fallback) => m_Args[key] != null ? Convert.ToSingle(m_Args[key]) : fallback;
    bool Local => m_Args["islocal"] is bool local && local;
    Space Space => m_Args["space"] is Space space ? space : Space.Self;

    /// <summary>The key's Vector3 (or a Transform's, as picked), else the current value, with "x", "y", "z" laid over it.</summary>
    Vector3 Given(string key, Vector3 current, Func<Transform, Vector3> pick = null)
    {
        Vector3 v = m_Args[key] is Vector3 given ? given : m_Args[key] is Transform t && pick != null ? pick(t) : current;
        return new Vector3(Number("x", v.x), Number("y", v.y), Number("z", v.z));
    }

    /// <summary>An amount in the tween's space, as a world offset.</summary>
    Vector3 Offset(Vector3 amount) => Space == Space.World ? amount : transform.TransformDirection(amount);

    /// <summary>Runs a value from its start to its end; a From tween sets the given value first and runs back.</summary>
    static Func<float, object> Run<T>(Func<T> get, Action<T> set, Func<T, T> end, bool from)
    {
        T a = get(), b = end(a);
        if (from)
        {
            (a, b) = (b, a);
            set(a);
        }
        return p =>
        {
            set((T)Mix(a, b, p));
            return null;
        };
    }

    Func<float, object> Moving(bool from, Func<Vector3, Vector3> end = null) => Local
        ? Run(() => transform.localPosition, v => transform.localPosition = v, end ?? (a => Given("position", a, t => t.localPosition)), from)
        : Run(() => transform.position, v => transform.position = v, end ?? (a => Given("position", a, t => t.position)), from);

    Func<float, object> Rotating(bool from)
    {
        Func<Vector3, Vector3> end = a =>
        {
            Vector3 b = Given("rotation", a, t => Local ? t.localEulerAngles : t.eulerAngles);
            return a + new Vector3(Mathf.DeltaAngle(a.x, b.x), Mathf.DeltaAngle(a.y, b.y), Mathf.DeltaAngle(a.z, b.z));
        };
        return Local
            ? Run(() => transform.localEulerAngles, v => transform.localEulerAngles = v, end, from)
            : Run(() => transform.eulerAngles, v => transform.eulerAngles = v, end, from);
    }

    /// <summary>Turns by the amount in degrees, a share of it each frame.</summary>
    Func<float, object> Turning(Vector3 amount)
    {
        float done = 0f;
        return p =>
        {
            transform.Rotate(amount * (p - done), Space);
            done = p;
            return null;
        };
    }

    Func<float, object> Scaling(bool from, Func<Vector3, Vector3> end) =>
        Run(() => transform.localScale, v => transform.localScale = v, end, from);

    /// <summary>The colour of the renderers' own materials (the children's too, unless "includechildren" is false).</summary>
    Func<float, object> Tinting(bool from, Func<Color, Color> end)
    {
        Renderer[] renderers = m_Args["includechildren"] is false ? GetComponents<Renderer>() : GetComponentsInChildren<Renderer>();
        Func<float, object>[] runs = renderers.Select(r => r.material)
            .Select(m => Run(() => m.color, c => m.color = c, end, from)).ToArray();
        return p =>
        {
            object last = null;
            foreach (Func<float, object> run in runs) last = run(p);
            return last;
        };
    }

    Color Painted(Color c) => m_Args["color"] is Color given ? given
        : new Color(Number("r", c.r), Number("g", c.g), Number("b", c.b), Number("a", c.a));

    Color Faded(Color c) => new Color(c.r, c.g, c.b, Number("alpha", Number("amount", c.a)));

    Func<float, object> Sounding(bool from)
    {
        AudioSource source = m_Args["audiosource"] as AudioSource ?? GetComponent<AudioSource>();
        return Run(() => new Vector2(source.volume, source.pitch), v =>
        {
            source.volume = v.x;
            source.pitch = v.y;
        }, a => new Vector2(Number("volume", a.x), Number("pitch", a.y)), from);
    }

    Func<float, object> Looking(bool from)
    {
        Vector3 point = m_Args["looktarget"] is Transform t ? t.position : (Vector3)m_Args["looktarget"];
        Vector3 up = m_Args["up"] is Vector3 u ? u : Vector3.up;
        return Run(() => transform.rotation, q => transform.rotation = q, a => Quaternion.LookRotation(point - transform.position, up), from);
    }

    /// <summary>Moves a value about its start by an offset that dies away; the tween's ease is not used.</summary>
    Func<float, object> Wobbling(Func<Vector3> get, Action<Vector3> set, Func<float, Vector3> offset)
    {
        m_Ease = EaseType.linear;
        Vector3 start = get();
        return p =>
        {
            set(start + offset(p));
            return null;
        };
    }

    static float Punch(float p) => (1f - p) * Mathf.Sin(p * 6f * Mathf.PI);

    static Vector3 Shake(Vector3 amount, float p) =>
        Vector3.Scale(amount, new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f))) * (1f - p);

    public static void ValueTo(GameObject target, Hashtable args) => Launch(target, args, t =>
    {
        object a = t.m_Args["from"], b = t.m_Args["to"];
        if (!(a is Vector3 || a is Vector2 || a is Color || a is Rect))
        {
            a = Convert.ToSingle(a);
            b = Convert.ToSingle(b);
        }
        return p => Mix(a, b, p);
    });

    /// <summary>Plays the "audioclip" once on the "audiosource" (the target's, added if it has none).</summary>
    public static void Stab(GameObject target, Hashtable args) => Launch(target, args, t =>
    {
        AudioSource source = t.m_Args["audiosource"] as AudioSource ?? t.GetComponent<AudioSource>() ?? t.gameObject.AddComponent<AudioSource>();
        source.clip = (AudioClip)t.m_Args["audioclip"];
        source.volume = t.Number("volume", 1f);
        source.pitch = t.Number("pitch", 1f);
        source.Play();
        t.time = 0f;
        return p => null;
    });

    /// <summary>
    /// The move here is always a straight line to "position". iTween's MoveTo can also follow a
    /// "path" of points and honours "orienttopath" and "looktarget", and this stub reads none of
    /// these keys.
    /// </summary>
    public static void MoveTo(GameObject target, Hashtable args) => Launch(target, args, t => t.Moving(false));
    public static void MoveFrom(GameObject target, Hashtable args) => Launch(target, args, t => t.Moving(true));
    public static void MoveAdd(GameObject target, Hashtable args) => Launch(target, args, t => t.Moving(false, a => a + t.Offset(t.Given("amount", Vector3.zero))));
    public static void MoveBy(GameObject target, Hashtable args) => MoveAdd(target, args);
    public static void MoveUpdate(GameObject target, Hashtable args) => Nudge(target, args, t => t.Moving(false));
    public static void RotateTo(GameObject target, Hashtable args) => Launch(target, args, t => t.Rotating(false));
    public static void RotateFrom(GameObject target, Hashtable args) => Launch(target, args, t => t.Rotating(true));
    public static void RotateAdd(GameObject target, Hashtable args) => Launch(target, args, t => t.Turning(t.Given("amount", Vector3.zero)));

    /// <summary>The amount is in whole turns.</summary>
    public static void RotateBy(GameObject target, Hashtable args) => Launch(target, args, t => t.Turning(t.Given("amount", Vector3.zero) * 360f));
    public static void RotateUpdate(GameObject target, Hashtable args) => Nudge(target, args, t => t.Rotating(false));
    public static void ScaleTo(GameObject target, Hashtable args) => Launch(target, args, t => t.Scaling(false, a => t.Given("scale", a, s => s.localScale)));
    public static void ScaleFrom(GameObject target, Hashtable args) => Launch(target, args, t => t.Scaling(true, a => t.Given("scale", a, s => s.localScale)));
    public static void ScaleAdd(GameObject target, Hashtable args) => Launch(target, args, t => t.Scaling(false, a => a + t.Given("amount", Vector3.zero)));
    public static void ScaleBy(GameObject target, Hashtable args) => Launch(target, args, t => t.Scaling(false, a => Vector3.Scale(a, t.Given("amount", Vector3.one))));
    public static void ScaleUpdate(GameObject target, Hashtable args) => Nudge(target, args, t => t.Scaling(false, a => t.Given("scale", a, s => s.localScale)));
    public static void AudioTo(GameObject target, Hashtable args) => Launch(target, args, t => t.Sounding(false));
    public static void AudioFrom(GameObject target, Hashtable args) => Launch(target, args, t => t.Sounding(true));
    public static void AudioUpdate(GameObject target, Hashtable args) => Nudge(target, args, t => t.Sounding(false));
    public static void ColorTo(GameObject target, Hashtable args) => Launch(target, args, t => t.Tinting(false, t.Painted));
    public static void ColorFrom(GameObject target, Hashtable args) => Launch(target, args, t => t.Tinting(true, t.Painted));
    public static void ColorUpdate(GameObject target, Hashtable args) => Nudge(target, args, t => t.Tinting(false, t.Painted));
    public static void FadeTo(GameObject target, Hashtable args) => Launch(target, args, t => t.Tinting(false, t.Faded));
    public static void FadeFrom(GameObject target, Hashtable args) => Launch(target, args, t => t.Tinting(true, t.Faded));
    public static void FadeUpdate(GameObject target, Hashtable args) => Nudge(target, args, t => t.Tinting(false, t.Faded));
    public static void LookTo(GameObject target, Hashtable args) => Launch(target, args, t => t.Looking(false));
    public static void LookFrom(GameObject target, Hashtable args) => Launch(target, args, t => t.Looking(true));
    public static void LookUpdate(GameObject target, Hashtable args) => Nudge(target, args, t => t.Looking(false));

    public static void PunchPosition(GameObject target, Hashtable args) => Launch(target, args, t =>
        t.Wobbling(() => t.transform.position, v => t.transform.position = v, p => t.Offset(t.Given("amount", Vector3.zero)) * Punch(p)));

    public static void PunchRotation(GameObject target, Hashtable args) => Launch(target, args, t =>
        t.Wobbling(() => t.transform.localEulerAngles, v => t.transform.localEulerAngles = v, p => t.Given("amount", Vector3.zero) * Punch(p)));

    public static void PunchScale(GameObject target, Hashtable args) => Launch(target, args, t =>
        t.Wobbling(() => t.transform.localScale, v => t.transform.localScale = v, p => t.Given("amount", Vector3.zero) * Punch(p)));

    public static void ShakePosition(GameObject target, Hashtable args) => Launch(target, args, t =>
        t.Wobbling(() => t.transform.position, v => t.transform.position = v, p => Shake(t.Offset(t.Given("amount", Vector3.zero)), p)));

    public static void ShakeRotation(GameObject target, Hashtable args) => Launch(target, args, t =>
        t.Wobbling(() => t.transform.localEulerAngles, v => t.transform.localEulerAngles = v, p => Shake(t.Given("amount", Vector3.zero), p)));

    public static void ShakeScale(GameObject target, Hashtable args) => Launch(target, args, t =>
        t.Wobbling(() => t.transform.localScale, v => t.transform.localScale = v, p => Shake(t.Given("amount", Vector3.zero), p)));

    /// <summary>Sets an object up for tweening with a tween that does nothing and ends at once.</summary>
    public static void Init(GameObject target) => MoveBy(target, new Hashtable { { "amount", Vector3.zero }, { "time", 0f } });

    public static void Pause(GameObject target)
    {
        foreach (iTween tween in target.GetComponents<iTween>()) tween.isPaused = true;
    }

    public static void Resume(GameObject target)
    {
        foreach (iTween tween in target.GetComponents<iTween>()) tween.isPaused = false;
    }

    public static void Stop(GameObject target)
    {
        foreach (iTween tween in target.GetComponents<iTween>()) Destroy(tween);
    }

    public static int Count() => FindObjectsOfType<iTween>().Length;

    public static float FloatUpdate(float currentValue, float targetValue, float speed) =>
        (float)Mix(currentValue, targetValue, Mathf.Clamp01(speed * Time.deltaTime));

    public static Vector2 Vector2Update(Vector2 currentValue, Vector2 targetValue, float speed) =>
        (Vector2)Mix(currentValue, targetValue, Mathf.Clamp01(speed * Time.deltaTime));

    public static Vector3 Vector3Update(Vector3 currentValue, Vector3 targetValue, float speed) =>
        (Vector3)Mix(currentValue, targetValue, Mathf.Clamp01(speed * Time.deltaTime));

    public static Rect RectUpdate(Rect currentValue, Rect targetValue, float speed) =>
        (Rect)Mix(currentValue, targetValue, Mathf.Clamp01(speed * Time.deltaTime));

    /// <summary>A point on the Catmull-Rom curve through the points (the ends doubled), each section an equal share.</summary>
    public static Vector3 PointOnPath(Vector3[] path, float percent)
    {
        int sections = path.Length - 1;
        if (sections < 1) return path[0];
        float u = Mathf.Clamp01(percent) * sections;
        int i = Math.Min((int)u, sections - 1);
        u -= i;
        // The ends are doubled here. iTween instead extends the path by one mirrored point at each
        // end: the first point plus the first point's difference from the second, and likewise at
        // the last. So curves near the ends differ from iTween's.
        Vector3 a = path[Math.Max(i - 1, 0)], b = path[i], c = path[i + 1], d = path[Math.Min(i + 2, sections)];
        return 0.5f * ((-a + 3f * b - 3f * c + d) * (u * u * u) + (2f * a - 5f * b + 4f * c - d) * (u * u) + (c - a) * u + 2f * b);
    }

    /// <summary>The curve's length, summed over 20 chords a section.</summary>
    public static float PathLength(Vector3[] path)
    {
        int samples = 20 * Math.Max(path.Length - 1, 1);
        float length = 0f;
        for (int i = 1; i <= samples; i++) length += Vector3.Distance(PointOnPath(path, (i - 1f) / samples), PointOnPath(path, (float)i / samples));
        return length;
    }

    public static void PutOnPath(GameObject target, Vector3[] path, float percent) => target.transform.position = PointOnPath(path, percent);

    /// <summary>The fade screen: an object whose material shows the texture, at a depth, transparent at first.</summary>
    public static GameObject CameraFadeAdd(Texture2D texture, int depth)
    {
        // A second call here returns the fade screen that already exists. iTween returns null when
        // one is already there.
        if (s_CameraFade) return s_CameraFade;
        s_CameraFade = new GameObject("iTween Camera Fade");
        s_CameraFade.transform.position = new Vector3(0.5f, 0.5f, depth);
        // The fade screen here is a MeshRenderer's material. iTween builds it from a GUITexture
        // instead.
        s_CameraFade.AddComponent<MeshRenderer>().material.mainTexture = texture;
        s_CameraFade.GetComponent<MeshRenderer>().material.color = new Color(1f, 1f, 1f, 0f);
        return s_CameraFade;
    }

    public static void CameraFadeDepth(int depth)
    {
        if (s_CameraFade) s_CameraFade.transform.position = new Vector3(0.5f, 0.5f, depth);
    }

    public static void CameraFadeSwap(Texture2D texture)
    {
        if (s_CameraFade) s_CameraFade.GetComponent<MeshRenderer>().material.mainTexture = texture;
    }

    public static void CameraFadeDestroy()
    {
        if (s_CameraFade) Destroy(s_CameraFade);
    }

    /// <summary>Fades the screen to the "amount" of opacity; the From form starts there and fades back.</summary>
    public static void CameraFadeTo(Hashtable args) => CameraFade(args, false);
    public static void CameraFadeFrom(Hashtable args) => CameraFade(args, true);

    static void CameraFade(Hashtable args, bool from)
    {
        if (s_CameraFade) Launch(s_CameraFade, args, t => t.Tinting(from, t.Faded));
        else Debug.LogError("iTween: CameraFadeAdd must make the fade screen before a camera fade");
    }

    /// <summary>A texture of the colour; the stand-in's textures keep no pixels, so it is a blank one.</summary>
    public static Texture2D CameraTexture(Color color) => new Texture2D(1, 1);

    public static void DrawLine(Vector3[] line)
    {
    }

    public static void DrawLineGizmos(Vector3[] line)
    {
    }

    public static void DrawLineHandles(Vector3[] line)
    {
    }

    public static void DrawPath(Vector3[] path)
    {
    }

    public static void DrawPathGizmos(Vector3[] path)
    {
    }
}
