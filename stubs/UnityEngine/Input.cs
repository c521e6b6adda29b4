// Stand-in for the Unity engine: keys and frame time, both set by the host.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		A,
		D,
		S,
		W,
	}

	public static class Input
	{
		// The keys the host holds down for the coming frame.
		public static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();

		public static bool GetKey(KeyCode key) => held.Contains(key);
	}

	public static class Time
	{
		public static float deltaTime;
	}
}
