// Renderer stand-in: the game draws nothing, so this screen effect only keeps and tweens its values
// (centre, amplitude, progress); no picture is distorted.
using UnityEngine;

/// <summary>
/// Screen post-processing: a punch that pushes the picture away from a point and settles back. A
/// single component, made on first Get; it is enabled while an impact runs.
/// </summary>
public class ImpactPostProcessing : MonoBehaviour
{
    private static ImpactPostProcessing _instance;

    /// <summary>Impact point, in stage points (origin at the screen centre).</summary>
    public Vector2 center;
    /// <summary>Strength of the push; goes down to 0 as the impact ends.</summary>
    public float amplitude;
    /// <summary>0 when the impact starts, 1 when it is over.</summary>
    public float progress = 1f;

    public static ImpactPostProcessing Get()
    {
        if (_instance == null)
        {
            GameObject gameObject = new GameObject("ImpactPostProcessing");
            _instance = gameObject.AddComponent<ImpactPostProcessing>();
            _instance.enabled = false;
        }
        return _instance;
    }

    /// <summary>Starts an impact at center that fades from amplitude to nothing over duration seconds.</summary>
    public void StartIt(Vector2 center, float amplitude, float duration)
    {
        Go.killAllTweensWithTarget(this);
        this.center = center;
        this.amplitude = amplitude;
        progress = 0f;
        enabled = true;

        GoTweenConfig config = new GoTweenConfig()
            .floatProp("progress", 1f)
            .floatProp("amplitude", 0f)
            .onComplete(HandleImpactDone);
        config.setEaseType(GoEaseType.Linear);
        Go.to(this, duration, config);
    }

    private void HandleImpactDone(AbstractGoTween tween)
    {
        enabled = false;
    }
}
