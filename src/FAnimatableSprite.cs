using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// A sprite that starts on its first element and plays named animations read from a text resource.
/// The resource holds one frame a line, in play order: `animationName elementName durationInSeconds`
/// (blank lines and lines starting with # are skipped). RunAnimation steps through the frames of one
/// animation as time goes, while the sprite is on stage.
/// </summary>
public class FAnimatableSprite : FSprite
{
    protected class Frame
    {
        public string elementName;
        public float duration;
    }

    protected string _animationsPath;
    protected Dictionary<string, List<Frame>> _animations = new Dictionary<string, List<Frame>>();
    protected List<Frame> _currentFrames;
    protected int _frameIndex;
    protected float _frameTime;
    protected bool _loop;

    public FAnimatableSprite(string firstElementName, string animationsPath) : base(firstElementName)
    {
        _animationsPath = animationsPath;
        TextAsset asset = Resources.Load(animationsPath) as TextAsset;
        if (asset == null)
        {
            throw new FutileException("FAnimatableSprite: no animation data in Resources/" + animationsPath);
        }
        Parse(asset.text);
    }

    protected void Parse(string text)
    {
        string[] lines = text.Split('\n');
        for (int i = 0; i < lines.Length; i++)
        {
            string line = lines[i].Trim();
            if (line.Length == 0 || line.StartsWith("#"))
            {
                continue;
            }
            string[] parts = line.Split(new char[] { ' ', '\t' }, System.StringSplitOptions.RemoveEmptyEntries);
            float duration;
            if (parts.Length != 3 || !float.TryParse(parts[2], NumberStyles.Float, CultureInfo.InvariantCulture, out duration) || duration <= 0f)
            {
                throw new FutileException("FAnimatableSprite: bad line " + (i + 1) + " in " + _animationsPath + ": " + line);
            }
            List<Frame> frames;
            if (!_animations.TryGetValue(parts[0], out frames))
            {
                frames = new List<Frame>();
                _animations[parts[0]] = frames;
            }
            frames.Add(new Frame { elementName = parts[1], duration = duration });
        }
    }

    /// <summary>
    /// Shows the first frame of the animation at once, then each next one when the current one's
    /// duration is over. Without loop the sprite stays on the last frame; with loop it starts again.
    /// </summary>
    public void RunAnimation(string animationName, bool loop)
    {
        List<Frame> frames;
        if (!_animations.TryGetValue(animationName, out frames))
        {
            throw new FutileException("FAnimatableSprite: no animation '" + animationName + "' in " + _animationsPath);
        }
        _currentFrames = frames;
        _loop = loop;
        _frameIndex = 0;
        _frameTime = 0f;
        SetElementByName(frames[0].elementName);
    }

    public override void HandleAddedToStage()
    {
        Futile.instance.SignalUpdate += HandleUpdate;
        base.HandleAddedToStage();
    }

    public override void HandleRemovedFromStage()
    {
        Futile.instance.SignalUpdate -= HandleUpdate;
        base.HandleRemovedFromStage();
    }

    protected void HandleUpdate()
    {
        List<Frame> frames = _currentFrames;
        if (frames == null)
        {
            return;
        }

        _frameTime += Time.deltaTime;
        int index = _frameIndex;
        while (_frameTime >= frames[index].duration)
        {
            _frameTime -= frames[index].duration;
            if (index + 1 < frames.Count)
            {
                index++;
            }
            else if (_loop)
            {
                index = 0;
            }
            else
            {
                // Done: the sprite stays on the last frame.
                _currentFrames = null;
                break;
            }
        }

        if (index != _frameIndex)
        {
            _frameIndex = index;
            SetElementByName(frames[index].elementName);
        }
    }
}
