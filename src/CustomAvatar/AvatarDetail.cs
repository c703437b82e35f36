 /*
  * Describes one selectable avatar: its model and its body parts, split into head, top, bottom and
  * accessory arrays. GetBodyPartCollection returns one of those arrays for a group, or for All
  * joins the four in that order into a new array.
  */
 using System.Linq;
 using UnityEngine;

 namespace CustomAvatar
{
    [System.Serializable]
    public class AvatarDetail
    {
        [field: SerializeField] public string Name { get; private set; }
        [field: SerializeField] public GameObject Model { get; private set; }
        [field: SerializeField] public BodyPart[] Head { get; private set; }
        [field: SerializeField] public BodyPart[] BodyTop { get; private set; }
        [field: SerializeField] public BodyPart[] BodyBottom { get; private set; }
        [field: SerializeField] public BodyPart[] Accessory { get; private set; }

        /// <summary>
        /// Builds a new joined array on every access, so a caller reading it inside a loop pays for
        /// the concatenation on each pass.
        /// </summary>
        public BodyPart[] AllBodyParts => this.GetBodyPartCollection(BodyPartGroups.All);

        public BodyPart[] GetBodyPartCollection(BodyPartGroups bodyPartGroups)
        {
            switch (bodyPartGroups)
            {
                case BodyPartGroups.All:
                    return this.Head.Concat(this.BodyTop).Concat(this.BodyBottom).Concat(this.Accessory).ToArray();
                case BodyPartGroups.Head:
                    return this.Head;
                case BodyPartGroups.BodyTop:
                    return this.BodyTop;
                case BodyPartGroups.BodyBottom:
                    return this.BodyBottom;
                case BodyPartGroups.Accessory:
                    return this.Accessory;
            }

            // Reached for any group value not matched above, so the caller gets null rather than
            // an empty array.
            return null;
        }
    }
}
