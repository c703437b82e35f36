// Stand-in for glTFast's GltfAsset: a component that loads a glTF URL and builds its main scene under itself.
using System.Threading.Tasks;
using UnityEngine;

namespace GLTFast
{
    public class GltfAsset : MonoBehaviour
    {
        /// <summary>True once the model is read and built; false on a failed read or when this object went away.</summary>
        public async Task<bool> Load(string gltfUrl, IDeferAgent deferAgent = null)
        {
            var import = new GltfImport(deferAgent);
            bool loaded = await import.Load(gltfUrl);
            return loaded && this != null && await import.InstantiateMainSceneAsync(transform);
        }
    }
}
