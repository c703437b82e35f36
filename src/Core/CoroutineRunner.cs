/*
 * Wraps MonoBehaviour coroutine control so that each coroutine started through this class is added
 * to RunningCoroutines, and each one stopped through it is removed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Core
{
    public class CoroutineRunner : MonoBehaviour
    {
        public List<Coroutine> RunningCoroutines
        {
            get;
            private set;
        } = new();

        /// <summary>
        /// The new modifier hides rather than overrides, so calls made through a MonoBehaviour
        /// reference skip the list. A coroutine that ends by itself stays listed, because only the
        /// stop methods remove entries.
        /// </summary>
        public new Coroutine StartCoroutine(IEnumerator method)
        {
            var coroutine = base.StartCoroutine(method);
            
            this.RunningCoroutines.Add(coroutine);
            
            return coroutine;
        }
        
        public new void StopAllCoroutines()
        {
            base.StopAllCoroutines();
            
            this.RunningCoroutines.Clear();
        }
        
        public void StopCoroutine(Coroutine coroutine)
        {
            base.StopCoroutine(coroutine);
            
            this.RunningCoroutines.Remove(coroutine);
        }
    }
}
