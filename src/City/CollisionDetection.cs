using System.Linq;
using UnityEngine;

namespace City
{
    /// <summary>
    /// Tints objects inside this trigger by appending CollisionMaterial to their renderer's
    /// materials on entry and removing it on exit.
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
            // Each entry appends the material, and the exit removes it again.
            other.gameObject.GetComponent<Renderer>().materials = materials.ToArray();
        }

        void OnTriggerExit(Collider other)
        {
            Debug.Log("exited");
            var materials = other.gameObject.GetComponent<Renderer>().materials.ToList();
            materials.RemoveAt(materials.Count - 1);
            other.gameObject.GetComponent<Renderer>().materials = materials.ToArray();
        }

        void FixedUpdate()
        {
        }
    }
}
