using System;

/// <summary>A parameterless callback kept in a queue (e.g. until the HUD has appeared) and run later.</summary>
public class GJAnonymousFunction
{
	private Action func;

	public GJAnonymousFunction(Action f)
	{
		func = f;
	}

	public virtual void Execute()
	{
		if (func != null) func();
	}
}
