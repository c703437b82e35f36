/*
 * Supplies one glTFast TimeBudgetPerFrameDeferAgent for model loading: each read of DeferAgent
 * returns the cached agent, or, if it is missing or destroyed, finds one in the loaded scenes or
 * creates a new one.
 */
using System.Linq;
using GLTFast;
using UnityEngine;

namespace City.Construction
{
    [CreateAssetMenu(fileName = "GLTFastDeferAgent", menuName = "Belvevik/City/Construction/GLTFastDeferAgent")]
    public class GLTFastDeferAgent : Core.BaseScriptableObject
    {
        private static readonly object lockObject = new();
        private IDeferAgent currentDeferAgent;

        public IDeferAgent DeferAgent => CreateDeferAgent();

        private void OnEnable()
        {
            CreateDeferAgent();
        }

        private IDeferAgent CreateDeferAgent()
        {
            // The cast to Object makes the comparison use Unity's equality, so a destroyed agent
            // also counts as null.
            if (currentDeferAgent as Object == null)
            {
                lock (lockObject)
                {
                    currentDeferAgent =
                        FindObjectsByType<TimeBudgetPerFrameDeferAgent>(FindObjectsSortMode.None).FirstOrDefault();

                    if (currentDeferAgent == null)
                    {
                        var deferAgent = new GameObject("GLTFastDeferAgent");
                        currentDeferAgent = deferAgent.AddComponent<TimeBudgetPerFrameDeferAgent>();
                        (currentDeferAgent as TimeBudgetPerFrameDeferAgent).SetFrameBudget(0.3f);

                        // Kept across scene loads so the cached agent stays valid after a scene
                        // change.
                        DontDestroyOnLoad(deferAgent);
                    }
                }
            }

            return currentDeferAgent;
        }
    }
}
