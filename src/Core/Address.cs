 /*
  * Abstract asset base that holds a serialized URL and a separate debug URL, which only subclasses
  * can set.
  */
 using UnityEngine;

 namespace Core
{
    public abstract class Address : BaseScriptableObject
    {
        [field: SerializeField] public string Url { get; protected set; }
        [field: SerializeField] public string DebugUrl { get; protected set; }
    }
}
