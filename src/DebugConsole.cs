/*
 * Unity component with an empty Main method; it does nothing.
 */
using UnityEngine;

[System.Serializable]
public class DebugConsole : MonoBehaviour
{
	public virtual void Main()
	{
	}
}
