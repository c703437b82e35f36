// Stand-in for the outline renderer feature (a render pipeline asset): draws no outline; keeps the renderers it is given to outline.
using UnityEngine;

public class BlurredBufferMultiObjectOutlineRendererFeature : ScriptableObject
{
    internal Renderer[] renderers = new Renderer[0];

    public void SetRenderers(Renderer[] targetRenderers)
    {
        renderers = targetRenderers;
    }
}
