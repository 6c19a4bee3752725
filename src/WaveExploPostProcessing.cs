// Renderer stand-in: the game draws nothing, so this screen effect only keeps and tweens its values
// (centre, amplitude, speed, progress); no picture is distorted.
using UnityEngine;

/// <summary>
/// Screen post-processing: a ring wave that spreads from a point of the screen and dies out. A single
/// component, made on first Get; it is enabled while a wave runs.
/// </summary>
public class WaveExploPostProcessing : MonoBehaviour
{
    private static WaveExploPostProcessing _instance;

    /// <summary>Wave centre, in stage points (origin at the screen centre).</summary>
    public Vector2 center;
    /// <summary>Strength of the distortion; goes down to 0 as the wave ends.</summary>
    public float amplitude;
    /// <summary>How fast the ring spreads, in screen fractions per second.</summary>
    public float speed;
    /// <summary>0 when the wave starts, 1 when it is over.</summary>
    public float progress = 1f;

    /// <summary>The effect, made if needed. With enable false it is left as it is (StartIt enables it).</summary>
    public static WaveExploPostProcessing Get(bool enable = true)
    {
        if (_instance == null)
        {
            GameObject gameObject = new GameObject("WaveExploPostProcessing");
            _instance = gameObject.AddComponent<WaveExploPostProcessing>();
            _instance.enabled = false;
        }
        if (enable)
        {
            _instance.enabled = true;
        }
        return _instance;
    }

    /// <summary>Starts a wave from center that fades from amplitude to nothing over duration seconds.</summary>
    public void StartIt(Vector2 center, float amplitude, float speed, float duration)
    {
        Go.killAllTweensWithTarget(this);
        this.center = center;
        this.amplitude = amplitude;
        this.speed = speed;
        progress = 0f;
        enabled = true;

        GoTweenConfig config = new GoTweenConfig()
            .floatProp("progress", 1f)
            .floatProp("amplitude", 0f)
            .onComplete(HandleWaveDone);
        config.setEaseType(GoEaseType.Linear);
        Go.to(this, duration, config);
    }

    private void HandleWaveDone(AbstractGoTween tween)
    {
        enabled = false;
    }
}
