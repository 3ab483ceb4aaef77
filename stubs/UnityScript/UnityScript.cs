// Stands in for the UnityScript runtime (UnityScript.Lang): the dynamic Array and the helpers that
// compiled 'for (x in list)' loops call.
using System.Collections;
using System.Collections.Generic;

namespace UnityScript.Lang
{
	public class Array
	{
		private readonly List<object> items = new List<object>();

		public int length => items.Count;
		public object this[int i] => items[i];
		public void Add(object o) => items.Add(o);
	}

	public static class UnityRuntimeServices
	{
		public static IEnumerator GetEnumerator(object o) => ((IEnumerable)o).GetEnumerator();

		// The loop writes back the value it has just read, unchanged, so there is nothing to do;
		// writing through a List<T>'s indexer would also end the list's enumerator.
		public static void Update(IEnumerator e, object newValue) { }
	}
}
