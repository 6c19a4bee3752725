// Stand-in for GoKit's GoTweenCollectionConfig: the settings of a GoTweenChain.
/// <summary>Settings of a chain: how many times it runs and how it loops.</summary>
public class GoTweenCollectionConfig
{
    internal int iterations = 1;
    internal GoLoopType loopType = GoLoopType.RestartFromBeginning;

    /// <summary>Runs the chain that many times (-1 forever); PingPong runs every other pass backwards.</summary>
    public GoTweenCollectionConfig setIterations(int iterations, GoLoopType loopType = GoLoopType.RestartFromBeginning)
    {
        this.iterations = iterations;
        this.loopType = loopType;
        return this;
    }
}
