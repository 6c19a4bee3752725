// Stand-in for the ads plugin's AdManager: a plain base class; no ad network, ads never show.
/// <summary>Base of the game's ads manager. It does nothing.</summary>
public class AdManager
{
}
