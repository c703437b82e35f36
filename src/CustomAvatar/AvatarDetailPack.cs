 /*
  * Asset listing every avatar detail, which callers look up by an exact, case-sensitive match on
  * Name.
  */
 using System.Collections.Generic;
 using System.Linq;
 using UnityEngine;

 namespace CustomAvatar
{
    [CreateAssetMenu(fileName = "AvatarDetailPack", menuName = "Ultraverse/Player/AvatarDetailPack")]
    public class AvatarDetailPack : ScriptableObject
    {
        [field: SerializeField] public List<AvatarDetail> AvatarDetails { get; private set; }

        public bool AvatarDetailExist(string avatarName)
        {
            return this.AvatarDetails.Any(x => x.Name == avatarName);
        }

        public AvatarDetail GetAvatarDetailByName(string avatarName)
        {
            // Returns the first entry with that name, so among duplicate names the later entries
            // are never returned. Returns null when no entry matches.
            return this.AvatarDetails.FirstOrDefault(x => x.Name == avatarName);
        }
    }
}
