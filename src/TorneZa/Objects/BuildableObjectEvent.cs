/*
 * Event channel asset whose payload is a BuildableObject instance.
 */
using TorneZa.Data;
using ScriptableObjects.Base;

namespace TorneZa.Objects
{
    public class BuildableObjectEvent : EventScriptableObject<BuildableObject> {}
}
