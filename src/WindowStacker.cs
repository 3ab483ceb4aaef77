using System;
using System.Collections.Generic;
using Boo.Lang;

/// <summary>
/// Opens queued windows (level-up, quest complete, reminders, the bank) one after another, so
/// they never overlap each other or a window the player has open. A queued window opens at the
/// end of a frame in which nothing is modal; BigDialog.CloseDone reports every close here.
/// </summary>
public static class WindowStacker
{
	/// <summary>
	/// True while a window opened from the queue is on screen.
	/// </summary>
	public static bool opened;

	/// <summary>
	/// Close function of an open window that gives way to queued windows (CraftWindow): it is
	/// called, and cleared, when a queued window is waiting.
	/// </summary>
	public static ICallable modal_on_close;

	private static List<ICallable> queue = new List<ICallable>();

	private static bool scheduled;

	private static bool opening;

	public static void OpenWindow(ICallable open_func)
	{
		queue.Add(open_func);
		Schedule();
	}

	public static void OpenWindow(Action open_func)
	{
		OpenWindow(new CallableAction(open_func));
	}

	/// <summary>
	/// Closes met while a queued window is being opened (the dialog it replaces) are not the
	/// stacked window's own.
	/// </summary>
	public static void OnClosed()
	{
		if (opening)
		{
			return;
		}
		opened = false;
		Schedule();
	}

	private static void Schedule()
	{
		if (scheduled || queue.Count == 0)
		{
			return;
		}
		scheduled = true;
		GJGameEngine.AddLateUpdateCall(new CallableAction(OpenNext));
	}

	/// <summary>
	/// While another window is modal this runs again every frame until it has closed. A function
	/// that opened no window leaves nothing modal, and the next one follows.
	/// </summary>
	private static void OpenNext()
	{
		scheduled = false;
		if (opened || queue.Count == 0)
		{
			return;
		}
		if (modal_on_close != null)
		{
			ICallable close = modal_on_close;
			modal_on_close = null;
			close.Call(new object[0]);
		}
		if (GJGUIEngine.IsModal())
		{
			Schedule();
			return;
		}
		ICallable open_func = queue[0];
		queue.RemoveAt(0);
		opening = true;
		open_func.Call(new object[0]);
		opening = false;
		opened = GJGUIEngine.IsModal();
		if (!opened)
		{
			Schedule();
		}
	}
}
