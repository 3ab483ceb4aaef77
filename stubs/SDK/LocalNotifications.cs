// Stands in for the phone's local notification service (the system's scheduler of the reminders
// that show while the game is closed): it shows nothing, and prints each reminder it is handed
// and each clearing of them.
using System;

public static class LocalNotifications
{
	/// <summary>Asks for a reminder with its text and its button, seconds from now.</summary>
	public static void Schedule(string text, string button, int seconds) =>
		Console.WriteLine("notification in " + seconds + " s: " + text + " [" + button + "]");

	/// <summary>Takes back every reminder that has not shown yet.</summary>
	public static void CancelAll() => Console.WriteLine("notifications cleared");
}
