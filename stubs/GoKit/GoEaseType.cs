// Stand-in for GoKit's GoEaseType: the easing curves a tween can follow (see GoEasing).
/// <summary>Easing curve of a tween, applied to its progress.</summary>
public enum GoEaseType
{
    Linear,
    SineIn,
    SineOut,
    SineInOut,
    QuadOut,
    QuartIn,
    QuartOut,
    ExpoIn,
    ExpoOut,
    BackIn,
    BackOut,
    ElasticOut
}
