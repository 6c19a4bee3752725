/// <summary>
/// State of an FDoor transition.
/// </summary>
public enum FDoorState
{
	Opened,
	Opening,
	Closed,
	Closing
}
