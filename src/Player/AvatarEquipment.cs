/*
 * Builds the local player's avatar model under avatarParent from the selection held by
 * playerAvatar, and rebuilds it whenever playerAvatar raises OnAvatarChanged. Start makes the
 * first model and then raises AvatarInitialized; OnEnable and OnDisable pair the change
 * subscription. CreateAvatar clears the parent, instantiates the chosen model and passes it to
 * FillAvatar. FillAvatar applies each saved body-part choice through ChangeBodyPart.
 */
using CustomAvatar;
using System;
using System.Linq;
using UnityEngine;

namespace Player
{
    public class AvatarEquipment : MonoBehaviour
    {
        [SerializeField]
        private CustomAvatar.PlayerAvatar playerAvatar;
        [SerializeField]
        private Transform avatarParent;

        /// <summary>
        /// Set by CreateAvatar; null until Start has run.
        /// </summary>
        public GameObject CurrentAvatar { get; private set; }
        public event Action AvatarInitialized;

        private void Start()
        {
            CreateAvatar();
            // Raised only here, after the first build, so listeners can read CurrentAvatar; later
            // rebuilds do not raise it.
            AvatarInitialized?.Invoke();
        }
        private void OnEnable()
        {
            playerAvatar.OnAvatarChanged += OnAvatarChanged;
        }
        private void OnDisable()
        {
            playerAvatar.OnAvatarChanged -= OnAvatarChanged;
        }

        private void OnAvatarChanged()
        {
            CreateAvatar();
        }

        private GameObject CreateAvatar()
        {
            if (CurrentAvatar?.name == playerAvatar.AvatarDetail.Name)
            {
                return CurrentAvatar;
            }

            // Every child of avatarParent is destroyed, not just the previous avatar. Unity defers
            // Destroy to the end of the frame, so old children still exist while the new model is
            // instantiated.
            foreach (Transform avatarPart in avatarParent.transform)
            {
                Destroy(avatarPart.gameObject);
            }

            CurrentAvatar = Instantiate(playerAvatar.AvatarDetail.Model, avatarParent);
            FillAvatar(CurrentAvatar);
            return CurrentAvatar;
        }

        private void FillAvatar(GameObject avatar)
        {
            // With no user avatar data the model keeps its prefab defaults.
            if (playerAvatar.UserAvatarDto == null)
            {
                return;
            }

            foreach (var (bodyPart, index) in playerAvatar.UserAvatarDto.BodyPartIndexes)
            {
                ChangeBodyPart(playerAvatar.AvatarDetail, avatar, bodyPart, index);
            }
        }

        /// <summary>
        /// Only one part per AffectedByGroup stays visible. Example: parts A and B share group 1
        /// and C is in group 2; choosing B with index 0 hides A and B, then shows B with
        /// Materials[0], and C is untouched. An id missing from AllBodyParts only logs an error.
        /// The index must be within the part's Materials.
        /// </summary>
        public void ChangeBodyPart(AvatarDetail avatarDetail, GameObject avatar, string id, int index)
        {
            var targetBodyPart = avatarDetail.AllBodyParts.FirstOrDefault(x => x.Id == id);
            if (targetBodyPart == null)
            {
                Debug.LogError($"Avatar part {id} - {index} not fount");
                return;
            }

            var groupedBodyParts = avatarDetail.AllBodyParts.GroupBy(x => new { x.AffectedByGroup });
            foreach (var bodyPartGroup in groupedBodyParts)
            {
                if (bodyPartGroup.Key.AffectedByGroup == targetBodyPart.AffectedByGroup)
                {
                    foreach (var bodyPart in bodyPartGroup)
                    {
                        avatar.transform.Find(bodyPart.Id).gameObject.SetActive(false);
                    }
                }
            }

            // The target belongs to its own group, so the loop above hid it too; it is reactivated
            // here.
            var skinnedMeshRenderer = avatar.transform.Find(targetBodyPart.Id).GetComponent<SkinnedMeshRenderer>();
            skinnedMeshRenderer.gameObject.SetActive(true);
            skinnedMeshRenderer.material = targetBodyPart.Materials[index];
        }
    }
}
