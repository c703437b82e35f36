 /*
  * Asset for one customisable part. Its Id matches a renderer name on the avatar and is the key in
  * the saved index map, while Materials and Textures are read by position as the part's options.
  */
 using System.Collections.Generic;
 using UnityEngine;

 namespace CustomAvatar
{
    [CreateAssetMenu(fileName = "BodyPart", menuName = "Ultraverse/Player/BodyPart")]
    public class BodyPart : ScriptableObject
    {
        [field: SerializeField] public string Name { get; private set; }
        [field: SerializeField] public string Id { get; private set; }
        [field: SerializeField] public int AffectedByGroup { get; private set; }
        [field: SerializeField] public GameObject Model { get; private set; }
        [field: SerializeField] public List<Material> Materials { get; private set; }
        [field: SerializeField] public List<Texture2D> Textures { get; private set; } = new();
    }
}
