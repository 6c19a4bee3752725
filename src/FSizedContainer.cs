/// <summary>
/// Container with a size of its own: width and height are set by the owner or by the subclass
/// (_width, _height) and say how much room the content takes, centred on the origin, unscaled.
/// The tag lets a list of containers be matched by number (FPseudoHtmlText's fcontainer tag).
/// </summary>
public class FSizedContainer : FContainer
{
    protected float _width;
    protected float _height;

    public int tag;

    public virtual float width
    {
        get { return _width; }
        set { _width = value; }
    }

    public virtual float height
    {
        get { return _height; }
        set { _height = value; }
    }
}
