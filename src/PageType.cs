/// <summary>
/// Pages Main can show. Each name other than None equals its page class, since Main builds pages
/// by name.
/// </summary>
public enum PageType
{
	None = 0,
	Page,
	PageTitle,
	PageGame,
	PageStats,
	PageCredits,
	PageTest
}
