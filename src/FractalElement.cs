using UnityEngine;

/// <summary>
/// A fractal tree: a segment of the given length rising from the node's origin, with two smaller
/// FractalElements (0.7 times as long, turned 30 degrees each way) at its tip, down to depth levels.
/// When animated, every branch sways slowly around its rest angle while on stage.
/// </summary>
public class FractalElement : FContainer
{
    protected const float BRANCH_RATIO = 0.7f;
    protected const float BRANCH_ANGLE = 30f;
    protected const float SWAY_ANGLE = 8f;
    protected const float SWAY_SPEED = 1.5f;

    protected FSprite _segment;
    protected FractalElement _left;
    protected FractalElement _right;
    protected bool _animated;
    protected float _restRotation;
    protected float _swayPhase;

    public FractalElement(float length, bool animated, int depth)
    {
        _animated = animated;
        _swayPhase = RXRandom.Range(0f, 2f * Mathf.PI);

        _segment = new FSprite("Futile_White");
        _segment.scaleX = Mathf.Max(1f, length * 0.1f) / _segment.textureRect.width;
        _segment.scaleY = length / _segment.textureRect.height;
        _segment.y = length * 0.5f;
        AddChild(_segment);

        if (depth > 1)
        {
            _left = new FractalElement(length * BRANCH_RATIO, animated, depth - 1);
            _left.y = length;
            _left.SetRestRotation(-BRANCH_ANGLE);
            AddChild(_left);

            _right = new FractalElement(length * BRANCH_RATIO, animated, depth - 1);
            _right.y = length;
            _right.SetRestRotation(BRANCH_ANGLE);
            AddChild(_right);
        }
    }

    protected void SetRestRotation(float restRotation)
    {
        _restRotation = restRotation;
        rotation = restRotation;
    }

    /// <summary>Colors the whole tree.</summary>
    public void SetColor(Color color)
    {
        _segment.color = color;
        if (_left != null)
        {
            _left.SetColor(color);
            _right.SetColor(color);
        }
    }

    public override void HandleAddedToStage()
    {
        if (_animated)
        {
            Futile.instance.SignalUpdate += HandleUpdate;
        }
        base.HandleAddedToStage();
    }

    public override void HandleRemovedFromStage()
    {
        if (_animated)
        {
            Futile.instance.SignalUpdate -= HandleUpdate;
        }
        base.HandleRemovedFromStage();
    }

    protected void HandleUpdate()
    {
        rotation = _restRotation + SWAY_ANGLE * Mathf.Sin(Time.time * SWAY_SPEED + _swayPhase);
    }
}
