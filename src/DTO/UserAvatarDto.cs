using System.Collections.Generic;

namespace Belvevik.DTO
{
    [System.Serializable]
    public class UserAvatarDto
    {
        private Dictionary<string, int> bodyPartIndexes = new Dictionary<string, int>();

        public string AvatarName { get; set; }

        /// <summary>
        /// Body-part id to material index; a null value is replaced by an empty dictionary.
        /// </summary>
        public Dictionary<string, int> BodyPartIndexes
        {
            get => bodyPartIndexes;
            set => bodyPartIndexes = value ?? new Dictionary<string, int>();
        }
    }
}
