/*
 * Attribute with no members; SceneDetail marks its scene name field with it.
 */
using UnityEngine;

namespace Services.Attributes
{
    public class SceneAttribute : PropertyAttribute
    {
    }
}
