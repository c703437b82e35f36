 /*
  * Receives body part and avatar swap events that bubble up from the customisation UI, applies
  * them to the displayed avatar through AvatarEquipment, and keeps the player's UserAvatarDto in
  * step. Each DTO built here comes from what the model's renderers show, not from the requested
  * values, by matching each renderer's material to a part's material list by name similarity.
  * SaveAvatar changes the menu and sends the rebuilt DTO for saving without waiting for it.
  */
 using System.Collections.Generic;
 using City.Zone;
 using CustomAvatar;
 using Cysharp.Threading.Tasks;
 using Player;
 using UnityEngine;
 using Belvevik.DTO;
 using UnityEngine.EventSystems;

 namespace CustomAvatar
{
    using System.Linq;
    using Ui;

    public class CustomAvatar : MonoBehaviour, IBodyPartHandler, IAvatarSwapperHandler
    {
        [SerializeField] private AvatarEquipment avatarEquipment;
        [SerializeField] private PlayerAvatar playerAvatar;
        [SerializeField] private MenuPopupManager menuPopupManager;

        private void Awake()
        {
            this.avatarEquipment.AvatarInitialized += this.AvatarInitialized;
        }

        private void AvatarInitialized()
        {
            // Fills in the DTO only when it is missing, so a DTO loaded from the server or one
            // already built is kept when the model finishes initialising.
            if (this.playerAvatar.UserAvatarDto == null)
            {
                this.playerAvatar.ChangeUserAvatarDto(this.GetUserAvatarDto(this.playerAvatar.AvatarDetail,
                    this.avatarEquipment.CurrentAvatar));
            }
        }

        public void OnBodyPartChanged(string id, int index)
        {
            // The model changes first, so the DTO rebuilt next reads the new material. Doing these
            // two steps the other way round would store the old choice.
            this.avatarEquipment.ChangeBodyPart(this.playerAvatar.AvatarDetail, this.avatarEquipment.CurrentAvatar, id,
                index);
            this.playerAvatar.ChangeUserAvatarDto(this.GetUserAvatarDto(this.playerAvatar.AvatarDetail,
                this.avatarEquipment.CurrentAvatar));
        }

        public void OnAvatarSwap(string avatarName)
        {
            // Clearing first means any listener reacting to the swap sees no DTO from the old
            // avatar, and AvatarInitialized builds a new one if it fires during the change.
            this.playerAvatar.ChangeUserAvatarDto(null);
            this.playerAvatar.ChangeAvatar(avatarName);
            this.playerAvatar.ChangeUserAvatarDto(this.GetUserAvatarDto(this.playerAvatar.AvatarDetail,
                this.avatarEquipment.CurrentAvatar));
        }

        public UserAvatarDto GetUserAvatarDto(AvatarDetail avatarDetail, GameObject avatar)
        {
            var dto = new UserAvatarDto();

            dto.AvatarName = avatarDetail.Name;

            var skinnedMeshRenderers = avatar.GetComponentsInChildren<SkinnedMeshRenderer>();
            for (var i = 0; i < skinnedMeshRenderers.Length; i++)
            {
                var rendererChild = skinnedMeshRenderers[i];
                // A renderer counts only when its GameObject name equals a body part Id, and all
                // other renderers are skipped. AllBodyParts is rebuilt for each renderer.
                var bodyPart = avatarDetail.AllBodyParts.FirstOrDefault(x => x.Id == rendererChild.name);
                if (bodyPart == null) continue;

                // Renderer.material returns an instanced copy whose name ends in " (Instance)", so
                // an exact comparison would fail and the closest name is taken instead. Example:
                // "Skin_A (Instance)" is 11 edits from "Skin_A" and 12 from "Skin_B", which gives
                // the index of Skin_A.
                var index = FindMostSimilarMaterialIndex(rendererChild.material.name, bodyPart.Materials);
                dto.BodyPartIndexes.Add(bodyPart.Id, index);
            }

            return dto;
        }

        public void SaveAvatar()
        {
            // The menu call comes first and the save isn't awaited, so the menu changes at once
            // and the save finishes in the background.
            this.menuPopupManager.OpenClose(this.transform, Ui.PauseMenu.GameMenu.Avatar);

            this.playerAvatar.SaveUserAvatar(this.GetUserAvatarDto(this.playerAvatar.AvatarDetail,
                this.avatarEquipment.CurrentAvatar)).Forget();
        }

        /// <summary>
        /// Computes the edit distance by dynamic programming: matrix[i, j] holds the fewest
        /// insertions, deletions or substitutions that turn the first i characters of a into the
        /// first j characters of b. An empty or null a gives b's length (0 for a null b), and an
        /// empty b gives a's length. Example: "cat" to "cut" is 1.
        /// </summary>
        private int LevenshteinDistance(string a, string b)
        {
            if (string.IsNullOrEmpty(a)) return b?.Length ?? 0;
            if (string.IsNullOrEmpty(b)) return a.Length;

            var matrix = new int[a.Length + 1, b.Length + 1];

            // The first column and first row are the cost of turning a prefix into nothing or
            // building it from nothing, which equals its length.
            for (var i = 0; i <= a.Length; i++)
                matrix[i, 0] = i;
            for (var j = 0; j <= b.Length; j++)
                matrix[0, j] = j;

            for (var i = 1; i <= a.Length; i++)
            {
                for (var j = 1; j <= b.Length; j++)
                {
                    var cost = a[i - 1] == b[j - 1] ? 0 : 1;
                    // Takes the cheapest of a deletion, an insertion, or a match or substitution
                    // from the diagonal.
                    matrix[i, j] = Mathf.Min(
                        Mathf.Min(matrix[i - 1, j] + 1, matrix[i, j - 1] + 1),
                        matrix[i - 1, j - 1] + cost);
                }
            }

            return matrix[a.Length, b.Length];
        }

        /// <summary>
        /// Returns -1 for an empty list. The strict comparison keeps the earliest index among names
        /// that are equally close.
        /// </summary>
        private int FindMostSimilarMaterialIndex(string targetName, List<Material> materials)
        {
            var bestIndex = -1;
            var smallestDistance = int.MaxValue;

            for (var i = 0; i < materials.Count; i++)
            {
                var materialName = materials[i].name;
                var distance = LevenshteinDistance(targetName, materialName);

                if (distance >= smallestDistance) continue;
                smallestDistance = distance;
                bestIndex = i;
            }

            return bestIndex;
        }
    }
}
