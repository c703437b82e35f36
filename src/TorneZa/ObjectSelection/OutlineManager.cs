/*
 * Keeps the list of renderers to outline. After every add or remove it passes a new array of the
 * whole list to the outline renderer feature, so the feature's set always matches the list.
 */
using System.Collections.Generic;

using UnityEngine;

namespace TorneZa.ObjectSelection
{
    public class OutlineManager : MonoBehaviour
    {
        [SerializeField] private BlurredBufferMultiObjectOutlineRendererFeature outlineRendererFeature;

        private readonly List<Renderer> selectedRenderers = new();

        public void AddRenderer(Renderer renderer)
        {
            // No duplicate check is made. Adding the same renderer twice keeps two entries, and a
            // single RemoveRenderer call drops only one of them.
            selectedRenderers.Add(renderer);
            outlineRendererFeature.SetRenderers(selectedRenderers.ToArray());
        }

        public void AddRenderers(IEnumerable<Renderer> renderers)
        {
            selectedRenderers.AddRange(renderers);
            outlineRendererFeature.SetRenderers(selectedRenderers.ToArray());
        }

        public void RemoveRenderer(Renderer renderer)
        {
            selectedRenderers.Remove(renderer);
            outlineRendererFeature.SetRenderers(selectedRenderers.ToArray());
        }

        public void RemoveRenderers(IEnumerable<Renderer> renderers)
        {
            foreach (var selectedRenderer in renderers)
            {
                selectedRenderers.Remove(selectedRenderer);
            }
            
            outlineRendererFeature.SetRenderers(selectedRenderers.ToArray());
        }
    }
}
