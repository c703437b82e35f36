 /*
  * Building data paired with the scene GameObject made for it.
  */
 namespace DTO
{
    using UnityEngine;
    using Belvevik.DTO;

    [System.Serializable]
    public class BuildingDtoWithGameObject: BuildingDto
    {
        public GameObject GameObject { get; set; }
    }
}
