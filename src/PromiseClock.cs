/*
 * Hosts coroutines on a lazily created GameObject that persists across scene loads. This lets code
 * without its own MonoBehaviour get RSG promises that resolve after a delay, after one frame, or
 * once a condition holds. ResolvePromise works the other way, letting a coroutine yield until a
 * promise settles.
 */
using RSG;
using System;
using System.Collections;
using UnityEngine;

namespace BeastBreaker
{
    public class PromiseClock : MonoBehaviour
    {
        static PromiseClock _I;
        /// <summary>
        /// The first access creates the host object and keeps it across scene loads. Later accesses
        /// reuse it.
        /// </summary>
        public static PromiseClock I
        {
            get
            {
                if (_I == null)
                {
                    var go = new GameObject("PromiseClock");
                    DontDestroyOnLoad(go);
                    _I = go.AddComponent<PromiseClock>();
                }
                return _I;
            }
        }

        public static Promise Wait(float seconds)
        {
            var promise = new Promise();
            I.StartCoroutine(I.WaitInternal(seconds, promise));

            return promise;
        }

        protected IEnumerator WaitInternal(float seconds, Promise promise)
        {
            yield return new WaitForSeconds(seconds);
            promise.Resolve();
        }

        public static Promise WaitOneFrame()
        {
            var promise = new Promise();
            I.StartCoroutine(I.WaitOneFrameInternal(promise));

            return promise;
        }

        protected IEnumerator WaitOneFrameInternal(Promise promise)
        {
            yield return null;
            promise.Resolve();
        }

        public static Promise WaitUntil(Func<bool> conditionCallback)
        {
            var promise = new Promise();
            I.StartCoroutine(I.WaitUntilInternal(conditionCallback, promise));

            return promise;
        }

        protected IEnumerator WaitUntilInternal(Func<bool> conditionCallback, Promise promise)
        {
            // The condition is checked immediately when the coroutine starts, so an already-true
            // condition resolves before WaitUntil returns.
            while (!conditionCallback())
            {
                yield return null;
            }
            promise.Resolve();
        }

        public static IEnumerator ResolvePromise(Promise promise)
        {
            // Stops waiting once the promise settles, whether resolved or rejected.
            while (promise.IsPending())
            {
                yield return null;
            }
        }
    }
}
