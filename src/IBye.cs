/// <summary>
/// A node that can be told it is being left for good (a page replaced, a grid or tile thrown away),
/// so it stops what it started before it goes.
/// </summary>
public interface IBye
{
    void Bye();
}
