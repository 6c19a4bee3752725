/// <summary>
/// Debug overlay for the frame rate. PageGame only declares a field of this type and never makes
/// one, so the class holds nothing more.
/// </summary>
public class FDebugFrameRateGraph : FContainer
{
}
