// Renderer stand-in: the game draws nothing, so this screen effect only keeps and tweens its values
// (centre, amplitude); no picture is distorted.
using UnityEngine;

/// <summary>
/// Screen post-processing: a lens-like distortion around a point of the screen. It can be driven to
/// an amplitude (GoTo) or set wobbling with a damped oscillation (StartIt). A single component, made
/// on first Get; it is enabled while it distorts.
/// </summary>
public class DistortionPostProcessing : MonoBehaviour
{
    private static DistortionPostProcessing _instance;

    /// <summary>Distortion centre, in stage points (origin at the screen centre).</summary>
    public Vector2 center;
    /// <summary>Strength of the distortion (negative pulls inwards).</summary>
    public float amplitude;

    private float _wobbleAmplitude;
    private float _wobbleDuration;
    private float _wobblePeriod;
    private float _wobbleProgress = 1f;

    public static DistortionPostProcessing Get()
    {
        if (_instance == null)
        {
            GameObject gameObject = new GameObject("DistortionPostProcessing");
            _instance = gameObject.AddComponent<DistortionPostProcessing>();
            _instance.enabled = false;
        }
        return _instance;
    }

    /// <summary>
    /// Tweens the amplitude to the given value over duration seconds with that easing. With
    /// disableWhenDone the effect turns off at the end; otherwise it stays on at that amplitude.
    /// </summary>
    public void GoTo(bool disableWhenDone, Vector2 center, float amplitude, float duration, GoEaseType easeType)
    {
        Go.killAllTweensWithTarget(this);
        this.center = center;
        enabled = true;

        GoTweenConfig config = new GoTweenConfig().floatProp("amplitude", amplitude);
        config.setEaseType(easeType);
        if (disableWhenDone)
        {
            config.onComplete(HandleDone);
        }
        Go.to(this, duration, config);
    }

    /// <summary>
    /// A damped wobble at center: the amplitude swings around 0 with the given period (seconds),
    /// starting at amplitude and dying out linearly over duration; then the effect turns off.
    /// </summary>
    public void StartIt(Vector2 center, float amplitude, float duration, float period)
    {
        Go.killAllTweensWithTarget(this);
        this.center = center;
        _wobbleAmplitude = amplitude;
        _wobbleDuration = duration;
        _wobblePeriod = period;
        enabled = true;
        wobbleProgress = 0f;

        GoTweenConfig config = new GoTweenConfig()
            .floatProp("wobbleProgress", 1f)
            .onComplete(HandleDone);
        config.setEaseType(GoEaseType.Linear);
        Go.to(this, duration, config);
    }

    /// <summary>0 when a wobble starts, 1 when it is over; setting it sets the amplitude (tweened by StartIt).</summary>
    public float wobbleProgress
    {
        get { return _wobbleProgress; }
        set
        {
            _wobbleProgress = value;
            float time = value * _wobbleDuration;
            float swing = _wobblePeriod > 0f ? Mathf.Cos(2f * Mathf.PI * time / _wobblePeriod) : 1f;
            amplitude = _wobbleAmplitude * (1f - value) * swing;
        }
    }

    private void HandleDone(AbstractGoTween tween)
    {
        enabled = false;
    }
}
