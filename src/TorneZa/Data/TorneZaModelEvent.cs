using ScriptableObjects.Base;

namespace TorneZa.Data
{
    /// <summary>
    /// Event channel asset that carries a TorneZaModel payload.
    /// </summary>
    public class TorneZaModelEvent : EventScriptableObject<TorneZaModel> {}
}
