using System;
using Boo.Lang;

/// <summary>
/// A GUI text element whose text GJGUIEngine.Update refreshes every frame from listener.
/// </summary>
public class GJGUIAutoUpdateElement
{
	public GJGUIElement el;
	public ICallable listener;

	public GJGUIAutoUpdateElement(GJGUIElement el, ICallable listener)
	{
		this.el = el;
		this.listener = listener;
	}
}
