/*
 * Runs an action after a delay through a coroutine on one shared instance. A second instance
 * destroys its own GameObject in Awake, and StaticInvoke needs the first instance to have run
 * Awake.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Assets.Scripts.Tools
{
    public class CustomInvoke : MonoBehaviour
    {
        private static CustomInvoke _instance;

        private void Awake()
        {
            if (_instance != null)
            {
                Destroy(gameObject);
                return;
            }

            _instance = this;
        }

        internal static void StaticInvoke(Action actionToInvoke, float delay)
        {
            _instance.Invoker(actionToInvoke, delay);
        }

        private void Invoker(Action actionToInvoke, float delay)
        {
            try
            {
                StartCoroutine(InvokeCoroutine(actionToInvoke, delay));
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
            }
        }

        internal IEnumerator InvokeCoroutine(Action actionToInvoke, float delay)
        {
            // The delay is in scaled game time, and the action never runs if this object is
            // disabled or destroyed first.
            yield return new WaitForSeconds(delay);
            try
            {
                actionToInvoke.Invoke();
            }
            catch (Exception)
            {
                // The error is rethrown so it reaches Unity's log from the coroutine.
                throw;
            }
        }
    }
}
