using System.Linq;
using UnityEngine;

namespace City
{
    /// <summary>
    /// Tints objects entering this trigger by appending CollisionMaterial to their renderer's
    /// materials.
    /// </summary>
    public class CollisionDetection : MonoBehaviour
    {
        public Material CollisionMaterial;

        void OnTriggerEnter(Collider other)
        {
            // The other object needs a Renderer of its own; one only on a child fails here.
            var materials = other.gameObject.GetComponent<Renderer>().materials.ToList();
            Debug.Log("entered");
            materials.Add(CollisionMaterial);
            // Each entry appends another copy; nothing here removes it on exit.
            other.gameObject.GetComponent<Renderer>().materials = materials.ToArray();
        }

        void OnTriggerExit(Collider other)
        {
            Debug.Log("exited");
        }

        void FixedUpdate()
        {
        }
    }
}
