/*
 * Event asset typed on AdvanceModeActionType, built on the generic EventScriptableObject base.
 */
using ScriptableObjects.Base;

namespace TorneZa.Advanced
{
    public class AdvanceModeActionTypeEvent : EventScriptableObject<AdvanceModeActionType> { }
}
