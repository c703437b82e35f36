/*
 * Asset that holds the block being edited. EditBlock stores its DTO, and the block detail and
 * rotation are worked out from that DTO on each read rather than kept.
 */
using Core;
using Belvevik.DTO;
using UnityEngine;
using City.Block;
using City;

namespace Builder
{
    [CreateAssetMenu(fileName = "BuilderData", menuName = "Ultraverse/Builder/BuilderData")]
    public class BuilderData : BaseScriptableObject
    {
        [SerializeField] private Blocks blocks;
        public BlockDto EditingBlockDto { get; private set; }
        public BlockDetail EditingBlockDetail { get => blocks.GetBlockDetail(EditingBlockDto?.Title); }
        /// <summary>
        /// The DTO rotation is scaled from radians to degrees before the handedness conversion.
        /// EditingBlockDto must be set first.
        /// </summary>
        public Quaternion BlockRotation => Utilities.RightHandToLeftHand(Utilities.ToUnityVector3(EditingBlockDto.Rotation) * Mathf.Rad2Deg);

        public void EditBlock(BlockDto blockDto)
        {
            EditingBlockDto = blockDto;
        }
    }
}
