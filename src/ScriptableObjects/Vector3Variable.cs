/*
 * Menu-creatable asset holding a Vector3, with reset and change notification inherited.
 */
using ScriptableObjects.Base;
using UnityEngine;

namespace ScriptableObjects
{
    [CreateAssetMenu(menuName = "ScriptableObjects/Variables/Vector3Variable")]

    public class Vector3Variable : VariableScriptableObject<Vector3>
    {
    }
}
