using System;
using UnityEngine;

namespace PelbeLor.Library {
	public static class TextLogWriter {
		public static void Write(string tag, string message) {
			Debug.Log(string.Format("[{0}] [{1}] {2}", DateTime.Now.ToString("HH:mm:ss.fff"), tag, message));
		}
	}
}
