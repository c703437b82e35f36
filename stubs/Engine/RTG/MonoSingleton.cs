// Stand-in for RTG's MonoSingleton<T>: Get gives the one live T in the loaded scenes, or null when there is none.
using UnityEngine;

namespace RTG
{
    public class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T instance;

        public static T Get
        {
            get
            {
                if (instance == null) instance = FindObjectOfType<T>();
                return instance;
            }
        }
    }
}
