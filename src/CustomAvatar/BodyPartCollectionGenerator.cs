 /*
  * At start, builds the option picker for one body part group of the current avatar. Parts are
  * grouped by Name into one collection each, and each texture of a part becomes a thumbnail toggle
  * that carries the part and the texture's position. The toggle matching the index saved in the
  * player's avatar data starts switched on.
  */
 using System.Linq;
 using UnityEngine;

 namespace CustomAvatar
{
    public class BodyPartCollectionGenerator : MonoBehaviour
    {
        [SerializeField] private BodyPartGroups bodyPartGroup;
        [SerializeField] private PlayerAvatar playerAvatar;
        [SerializeField] private BodyPartCollection bodyPartCollectionPrefab;
        [SerializeField] private BodyPartItemToggle bodyPartItemTogglePrefab;

        [SerializeField] private GameObject contentParent;

        private void Start()
        {
            this.Generate(this.playerAvatar.AvatarDetail.GetBodyPartCollection(bodyPartGroup));
        }

        private void Generate(BodyPart[] bodyPartPack)
        {
            // Grouping on an anonymous type compares by value, so parts that share a Name land in
            // one collection. Each part then sets the label to that same name.
            foreach (var bodyPartGroup in bodyPartPack.GroupBy(x => new { x.Name }))
            {
                var collection = Instantiate(bodyPartCollectionPrefab, this.contentParent.transform);

                foreach (var bodyPart in bodyPartGroup)
                {
                    collection.Label.text = bodyPart.Name;

                    for (var i = 0; i < bodyPart.Textures.Count; i++)
                    {
                        var item = Instantiate(this.bodyPartItemTogglePrefab, collection.ToggleGroup.transform);
                        item.Toggle.group = collection.ToggleGroup;
                        // The sprite covers the whole texture, with its pivot at the centre and
                        // 100 pixels per unit.
                        item.Image.sprite = Sprite.Create(bodyPart.Textures[i],
                            new Rect(0, 0, bodyPart.Textures[i].width, bodyPart.Textures[i].height), new Vector2(.5f, .5f),
                            100f);
                        item.ItemIndex = i;
                        item.BodyPart = bodyPart;

                        // Example: if the saved map holds this part's Id with the value 2, the
                        // third thumbnail starts on. The item adds its own listener in its Start,
                        // which runs later, so this pre-selection raises no change event.
                        // UserAvatarDto must already be set at this point.
                        if (this.playerAvatar.UserAvatarDto.BodyPartIndexes.TryGetValue(bodyPart.Id, out var index) &&
                            index == i)
                        {
                            item.Toggle.isOn = true;
                        }
                    }
                }
            }
        }
    }
}
