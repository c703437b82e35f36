/*
 * Immutable pairing of a catalog model entry with the BuildableObject placed for it;
 * ObjectsInScene keeps these in a list and finds them by BuildableObject.
 */
using TorneZa.Objects;

namespace TorneZa.Data
{
    public class ModelToBuildableObjectMap
    {
        public TorneZaModel Model { get; private set; }
        
        public BuildableObject BuildableObject { get; private set; }

        public ModelToBuildableObjectMap(TorneZaModel model, BuildableObject buildableObject)
        {
            Model = model;
            BuildableObject = buildableObject;
        }
    }
}
