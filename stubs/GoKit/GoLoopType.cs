// Stand-in for GoKit's GoLoopType: how a tween with several iterations repeats.
/// <summary>How the iterations of a tween follow each other.</summary>
public enum GoLoopType
{
    /// <summary>Every iteration runs from the start values to the end values.</summary>
    RestartFromBeginning,
    /// <summary>Odd iterations run backwards, from the end values to the start values.</summary>
    PingPong
}
