/*
 * Logs an exception's message and stack trace as a single Unity error. The message can carry an
 * optional caller message in front, and it can be tied to a context object that the console
 * highlights.
 */
using System;
using UnityEngine;

namespace Core.Utility {
	public static class Error {
		public static void PrintExceptionMessageWithStackTrace(Exception e, string message, UnityEngine.Object context = null) {
			UnityEngine.Debug.LogError(message + "\n" + e.Message + "\n" + e.StackTrace, context);
		}
		public static void PrintExceptionMessageWithStackTrace(Exception e, UnityEngine.Object context = null) {
			UnityEngine.Debug.LogError(e.Message + "\n" + e.StackTrace, context);
		}
	}
}
