/*
 * Menu-creatable asset holding a bool, with reset and change notification inherited.
 */
using ScriptableObjects.Base;
using UnityEngine;

namespace ScriptableObjects
{
    [CreateAssetMenu(menuName = "ScriptableObjects/Variables/BoolVariable")]

    public class BoolVariable : VariableScriptableObject<bool>
    {
    }
}
