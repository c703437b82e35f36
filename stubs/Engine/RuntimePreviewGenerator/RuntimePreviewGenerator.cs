// Stand-in for RuntimePreviewGenerator: renders nothing; a model's preview is a blank texture of the asked size.
using UnityEngine;

public static class RuntimePreviewGenerator
{
    public static Color BackgroundColor { get; set; }

    public static Texture2D GenerateModelPreview(Transform model, int width = 64, int height = 64, bool shouldCloneModel = false, bool shouldIgnoreParticleSystems = true)
    {
        return new Texture2D(width, height) { name = model.name + " preview" };
    }
}
