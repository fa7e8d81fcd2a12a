/*
 * Thin static forwarders to UnityEngine.Debug. Warn and LogWarning are the same call, as are Err
 * and LogError, and the optional context object is passed on so the console can link the message
 * to it.
 */
using System;
using UnityEngine;

namespace Egg.Logging
{
    /// <summary>
    /// The game's logger, reached everywhere as D.
    /// </summary>
    public class DebugLogger
    {
        public static void Log(object message, UnityEngine.Object context = null) { Debug.Log(message, context); }

        public static void Warn(object message, UnityEngine.Object context = null) { Debug.LogWarning(message, context); }

        public static void LogWarning(object message, UnityEngine.Object context = null) { Debug.LogWarning(message, context); }

        public static void Err(object message, UnityEngine.Object context = null) { Debug.LogError(message, context); }

        public static void LogError(object message, UnityEngine.Object context = null) { Debug.LogError(message, context); }

        /// <summary>
        /// Goes to LogException, which keeps the exception's stack trace.
        /// </summary>
        public static void LogError(Exception e) { Debug.LogException(e); }
    }
}
