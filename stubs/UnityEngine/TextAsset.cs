// Stand-in for UnityEngine.TextAsset: the bytes of a Resources file, and their text.
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		internal TextAsset(byte[] bytes) => this.bytes = bytes;

		public byte[] bytes { get; }
		public string text => Encoding.UTF8.GetString(bytes);
	}
}
