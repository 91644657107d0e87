/*
 * Starts a coroutine whose exceptions are passed as text to a callback instead of escaping.
 * RunIterator steps the wrapped iterator by hand and catches failures from MoveNext and Current.
 * On the first exception it reports and ends the coroutine.
 */
using System;
using System.Collections;
using UnityEngine;

namespace VRAvatar
{
    public static class CoroutineUtils
    {
        public static UnityEngine.Coroutine StartCoroutine(this MonoBehaviour monoBehaviour, IEnumerator itor, Action<string> onException)
        {
            return monoBehaviour.StartCoroutine(RunIterator(itor, onException));
        }

        private static IEnumerator RunIterator(IEnumerator itor, Action<string> onException)
        {
            while (true)
            {
                object current = null;

                try
                {
                    bool hasNext = itor.MoveNext();

                    if (!hasNext)
                    {
                        break;
                    }

                    current = itor.Current;
                }
                catch (Exception e)
                {
                    // e.ToString() includes the exception type, message and stack trace.
                    onException(e.ToString());
                    yield break;
                }
                // Yielded outside the try, because C# forbids yield return inside a try block that
                // has a catch clause.
                yield return current;
            }
        }
    }
}
