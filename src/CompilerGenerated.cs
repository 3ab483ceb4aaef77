#pragma warning disable CS8981 // the adapter names are the ones the callers use
using System;
using Boo.Lang;

/// <summary>
/// Adapters that turn methods into Boo.Lang.ICallable, as the UnityScript compiler generated
/// them: l and Callable run a void(), af a void(float) with the first argument (timers pass the
/// elapsed fraction), ai a string() whose result Call returns.
/// </summary>
public static class CompilerGenerated
{
	public class l : ICallable
	{
		private Action f;

		public l(Action f) { this.f = f; }

		public object Call(object[] args) { f(); return null; }
	}

	public class af : ICallable
	{
		private Action<float> f;

		public af(Action<float> f) { this.f = f; }

		public object Call(object[] args) { f(Convert.ToSingle(args[0])); return null; }
	}

	public class ai : ICallable
	{
		private Func<string> f;

		public ai(Func<string> f) { this.f = f; }

		public object Call(object[] args) { return f(); }
	}

	public class Callable : ICallable
	{
		private Action f;

		public Callable(Action f) { this.f = f; }

		public object Call(object[] args) { f(); return null; }
	}
}
