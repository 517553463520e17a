// Stand-in for UnityEngine.Assertions.Assert (Unity engine): compiled out like Unity's player builds (UNITY_ASSERTIONS unset).
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace UnityEngine.Assertions
{
    public class AssertionException : Exception
    {
        public AssertionException(string message, string userMessage) : base(userMessage == null ? message : message + "\n" + userMessage) { }
    }

    public static class Assert
    {
        public static bool raiseExceptions = false;

        static void Fail(string message, string user)
        {
            if (raiseExceptions) throw new AssertionException(message, user);
            Debug.LogAssertion(user == null ? message : message + "\n" + user);
        }

        [Conditional("UNITY_ASSERTIONS")] public static void IsTrue(bool condition) { if (!condition) Fail("Value was False", null); }
        [Conditional("UNITY_ASSERTIONS")] public static void IsTrue(bool condition, string message) { if (!condition) Fail("Value was False", message); }
        [Conditional("UNITY_ASSERTIONS")] public static void IsFalse(bool condition) { if (condition) Fail("Value was True", null); }
        [Conditional("UNITY_ASSERTIONS")] public static void IsFalse(bool condition, string message) { if (condition) Fail("Value was True", message); }
        [Conditional("UNITY_ASSERTIONS")] public static void IsNull<T>(T value) where T : class { IsNull(value, null); }
        [Conditional("UNITY_ASSERTIONS")] public static void IsNull<T>(T value, string message) where T : class { if (!IsNullValue(value)) Fail("Value was not Null", message); }
        [Conditional("UNITY_ASSERTIONS")] public static void IsNotNull<T>(T value) where T : class { IsNotNull(value, null); }
        [Conditional("UNITY_ASSERTIONS")] public static void IsNotNull<T>(T value, string message) where T : class { if (IsNullValue(value)) Fail("Value was Null", message); }
        [Conditional("UNITY_ASSERTIONS")] public static void AreEqual<T>(T expected, T actual) { AreEqual(expected, actual, null); }
        [Conditional("UNITY_ASSERTIONS")] public static void AreEqual<T>(T expected, T actual, string message) { if (!EqualityComparer<T>.Default.Equals(expected, actual)) Fail("Values are not equal. Expected: " + expected + " == " + actual, message); }
        [Conditional("UNITY_ASSERTIONS")] public static void AreNotEqual<T>(T expected, T actual) { AreNotEqual(expected, actual, null); }
        [Conditional("UNITY_ASSERTIONS")] public static void AreNotEqual<T>(T expected, T actual, string message) { if (EqualityComparer<T>.Default.Equals(expected, actual)) Fail("Values are equal: " + expected, message); }
        [Conditional("UNITY_ASSERTIONS")] public static void AreApproximatelyEqual(float expected, float actual) { AreApproximatelyEqual(expected, actual, null); }
        [Conditional("UNITY_ASSERTIONS")] public static void AreApproximatelyEqual(float expected, float actual, string message) { if (Math.Abs(expected - actual) > 1e-5f) Fail("Values are not close enough.", message); }

        static bool IsNullValue(object o) => o == null || (o is Object uo && !uo);
    }
}
