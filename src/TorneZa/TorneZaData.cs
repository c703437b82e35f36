/*
 * Holds the block being edited in TorneZa and its ground object, filled by EditBlock and
 * SetGround; the edited block's position and rotation are derived from its DTO.
 */
using Belvevik.DTO;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using Blocks = City.Block.Blocks;
using Utilities = Core.Utilities;

namespace TorneZa
{
    [CreateAssetMenu(fileName = "TorneZaData", menuName = "Belvevik/TorneZa/TorneZaData")]
    public class TorneZaData : Core.BaseScriptableObject
    {
        [SerializeField] private Blocks blocks;

        public BlockDto EditingBlockDto { get; private set; }

        public TorneZaBlockDetail GroundObject { get; private set; }


        /// <summary>
        /// Both derived values throw until EditBlock has set a block, since EditingBlockDto is null
        /// after OnEnable.
        /// </summary>
        public Vector3 BlockPosition => Utilities.ToUnityVector3(EditingBlockDto.Position);

        public Quaternion BlockRotation =>
            Utilities.RightHandToLeftHand(Utilities.ToUnityVector3(EditingBlockDto.Rotation) * 57.29578f);

        private void OnEnable()
        {
            EditingBlockDto = null;
        }

        public void EditBlock(BlockDto blockDto)
        {
            EditingBlockDto = blockDto;
        }

        public void SetGround(TorneZaBlockDetail groundObject)
        {
            GroundObject = groundObject;
        }
    }
}
