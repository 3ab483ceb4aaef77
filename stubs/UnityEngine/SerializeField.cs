// Stand-in for UnityEngine.SerializeField: marks a private field as serialized (Resources fills
// any field named in an asset).
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }
}
