/*
 * Plays the attached particle system when a collider enters this object's trigger and stops it
 * when one exits.
 */
using UnityEngine;

namespace City.Block
{
    [RequireComponent(typeof(ParticleSystem))]
    public class ParticleController : MonoBehaviour
    {
        private ParticleSystem particle;

        /// <summary>
        /// The null checks below cover trigger events that arrive before Start has fetched the
        /// component.
        /// </summary>
        private void Start()
        {
            particle = GetComponent<ParticleSystem>();
        }

        private void OnTriggerEnter(Collider other)
        {
            if (particle != null)
            {
                particle.Play();
            }
        }

        private void OnTriggerExit(Collider other)
        {
            if (particle != null)
            {
                particle.Stop();
            }
        }
    }
}
