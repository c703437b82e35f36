/*
 * Menu-creatable asset holding a float, with reset and change notification inherited.
 */
using ScriptableObjects.Base;
using UnityEngine;

namespace ScriptableObjects
{
    [CreateAssetMenu(menuName = "ScriptableObjects/Variables/FloatVariable")]

    public class FloatVariable : VariableScriptableObject<float>
    {
    }
}
