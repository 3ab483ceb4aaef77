// Stands in for the Boo runtime (Boo.Lang, Boo.Lang.Runtime) that scripts compiled from Boo and
// UnityScript call: the callable interface, and RuntimeServices for '+' on strings, '==', casts,
// unboxing and truth tests.
using System;
using System.Globalization;

namespace Boo.Lang
{
	public interface ICallable
	{
		object Call(object[] args);
	}
}

namespace Boo.Lang.Runtime
{
	public static class RuntimeServices
	{
		// Numbers print as on Unity's phones: invariant culture; null prints as "".
		private static string Str(object o) => Convert.ToString(o, CultureInfo.InvariantCulture);

		public static string op_Addition(string a, string b) => a + b;
		public static string op_Addition(string a, object b) => a + Str(b);
		public static string op_Addition(object a, string b) => Str(a) + b;

		// Boo's '==': the same object, or the other side's own Equals (so a destroyed engine
		// object equals null).
		public static bool EqualityOperator(object a, object b)
		{
			if (ReferenceEquals(a, b)) return true;
			return a == null ? b.Equals(null) : a.Equals(b);
		}

		// The cast of a decompiled loop: an instance passes as it is, numbers and strings convert,
		// anything else cannot be cast.
		public static object Coerce(object value, Type toType)
		{
			if (value == null || toType.IsInstanceOfType(value)) return value;
			if (value is IConvertible && (toType.IsPrimitive || toType == typeof(string) || toType == typeof(decimal)))
				return Convert.ChangeType(value, toType, CultureInfo.InvariantCulture);
			throw new InvalidCastException("Cannot coerce " + value.GetType() + " to " + toType);
		}

		public static float UnboxSingle(object o) => Convert.ToSingle(o, CultureInfo.InvariantCulture);
		public static bool UnboxBoolean(object o) => (bool)o;

		// Boo truth: null, false, zero and "" are false; any other object is true.
		public static bool ToBool(object o) => o switch
		{
			null => false,
			bool b => b,
			string s => s.Length > 0,
			char c => c != '\0',
			_ when o.GetType().IsPrimitive || o is decimal => Convert.ToDouble(o, CultureInfo.InvariantCulture) != 0,
			_ => true,
		};
	}
}
