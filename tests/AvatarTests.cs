/*
 * Checks which avatar the player wears after sign-in and how the avatar menu previews, changes and
 * saves it. The constructor fills AvatarDetailPack with two avatars whose body parts, materials,
 * textures and model prefabs are built in code. SignInWith optionally stores a saved avatar for
 * alice on the server before signing in. Worn, Rows and Indexes turn scene and DTO state into
 * short strings, so each expected result fits on one line, and Host.Frame lets the scene update
 * between input and checks.
 */
using System.Collections.Generic;
using System.Linq;
using Belvevik.DTO;
using Cysharp.Threading.Tasks;
using CustomAvatar;
using Example;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class AvatarTests : MenuTest
    {
        /// <summary>Lia: hair of two styles in one group (the first shown) and a shirt; Max: a cap and a coat.
        /// Each part has a texture per material.</summary>
        public AvatarTests()
        {
            // Five named materials; a part's material indexes pick from this array, so
            // Part("Hair", "Hair1", 1, 0, 1) gets Black and Red.
            Material[] colours = new[] { "Black", "Red", "Blue", "Green", "White" }.Select(n => new Material(Shader.Find("Standard")) { name = n }).ToArray();
            // Creates a BodyPart asset with its fields set by name; each part gets one texture per
            // material so that every menu toggle has an image.
            BodyPart Part(string name, string id, int group, params int[] materials) => Host.CreateAsset<BodyPart>(("Name", name), ("Id", id), ("AffectedByGroup", group),
                ("Materials", materials.Select(i => colours[i]).ToList()), ("Textures", materials.Select(_ => new Texture2D(4, 4)).ToList()));
            // Lia's Hair1 and Hair2 share group 1 and label Hair, so picking one replaces the
            // other.
            Host.Set(World.AvatarDetailPack, "AvatarDetails", new List<AvatarDetail>
            {
                Avatar("Lia", new[] { Part("Hair", "Hair1", 1, 0, 1), Part("Hair", "Hair2", 1, 0, 1) }, new[] { Part("Shirt", "Shirt", 2, 2, 3, 4) }),
                Avatar("Max", new[] { Part("Cap", "Cap", 1, 1, 0) }, new[] { Part("Coat", "Coat", 2, 3, 2) })
            });
        }

        private static AvatarDetail Avatar(string name, BodyPart[] head, BodyPart[] top)
        {
            var avatar = new AvatarDetail();
            Host.Set(avatar, "Name", name);
            Host.Set(avatar, "Head", head);
            Host.Set(avatar, "BodyTop", top);
            Host.Set(avatar, "BodyBottom", new BodyPart[0]);
            Host.Set(avatar, "Accessory", new BodyPart[0]);
            // The prefab has one SkinnedMeshRenderer per head and top part, named by part id and
            // using the part's first material; Hair2 starts inactive, so Lia first wears Hair1.
            Host.Set(avatar, "Model", Host.Prefab(name + "Model", root =>
            {
                foreach (BodyPart part in head.Concat(top))
                {
                    var renderer = new GameObject(part.Id).AddComponent<SkinnedMeshRenderer>();
                    renderer.transform.SetParent(root.transform, false);
                    renderer.sharedMaterial = part.Materials[0];
                    renderer.gameObject.SetActive(part.Id != "Hair2");
                }
            }));
            return avatar;
        }

        /// <summary>The model under an avatar parent and its shown parts with their materials.</summary>
        private static string Worn(Transform parent) => string.Join(" ", parent.GetChild(0).name.Split('(')[0],
            string.Join(" ", parent.GetComponentsInChildren<SkinnedMeshRenderer>().Select(r => r.name + ":" + r.sharedMaterial.name.Split(' ')[0])));

        /// <summary>
        /// Prints the avatar name and then each part id with its material index, in dictionary
        /// order.
        /// </summary>
        private static string Indexes(UserAvatarDto dto) => dto.AvatarName + " " + string.Join(" ", dto.BodyPartIndexes.Select(p => p.Key + ":" + p.Value));

        private void SignInWith(string saved, params (string id, int index)[] indexes)
        {
            // A null name stores nothing, so the user signs in with no saved avatar.
            if (saved != null) Store.SaveAvatar("alice", new global::Server.UserAvatarDto(saved, indexes.ToDictionary(p => p.id, p => p.index)));
            SignIn();
        }

        private Transform OpenAvatarMenu()
        {
            Press(CityWorld.AvatarKey);
            Host.Frame();
            // Popup is null once the menu has closed, which the save test relies on.
            return Popup("AvatarMenu");
        }

        /// <summary>Each row of a part group: its label and which of its toggles are on.</summary>
        private static string Rows(Transform menu, string group) => string.Join(" ", menu.Find(group).Cast<Transform>()
            .Select(row => Text(row, "Label") + ":" + string.Concat(row.Find("Items").GetComponentsInChildren<Toggle>().Select(t => t.isOn ? 1 : 0))));

        [Theory]
        [InlineData(null, "", "LiaModel Hair1:Black Shirt:Blue")]
        [InlineData("Lia", "Hair2", "LiaModel Hair2:Red Shirt:White")]
        [InlineData("Max", "", "MaxModel Cap:Red Coat:Green")]
        public void SignInWearsTheSavedAvatarOrElseTheFirst(string saved, string hair, string worn)
        {
            // A hair id is saved with material 1 and Shirt with material 2: for Lia, Hair2 at
            // index 1 is Red and Shirt at index 2 is White; with nothing saved, Lia's first
            // materials show.
            SignInWith(saved, hair == "" ? new (string, int)[0] : new[] { (hair, 1), ("Shirt", 2) });
            Host.Frame();
            Assert.Equal(worn, Worn(World.PlayerAvatarEquipment.CurrentAvatar.transform.parent));
            // The first three letters of the expected text are the avatar's name.
            Assert.Equal(worn.Substring(0, 3), World.PlayerAvatar.AvatarDetail.Name);
        }

        [Fact]
        public void AvatarMenuShowsTheSavedPartsChangesThemAndSaves()
        {
            SignInWith("Lia", ("Hair2", 1), ("Shirt", 0));
            Transform menu = OpenAvatarMenu();
            Transform preview = menu.Find("Preview/Model");
            Assert.Equal("LiaModel Hair2:Red Shirt:Blue", Worn(preview));
            // Each row is a label and one digit per material toggle: "Hair:0001" covers Hair1's
            // two toggles and then Hair2's, with only Hair2's second (Red) on; "Shirt:100" is
            // Blue; empty groups give "".
            Assert.Equal(new[] { "Hair:0001", "Shirt:100", "", "" }, new[] { "Head", "BodyTop", "BodyBottom", "Accessory" }.Select(g => Rows(menu, g)));
            // The third shirt toggle's sprite uses the part's third texture, so toggles and
            // textures are matched by index.
            Assert.Same(World.AvatarDetailPack.AvatarDetails[0].BodyTop[0].Textures[2], menu.Find("BodyTop").GetComponentsInChildren<BodyPartItemToggle>()[2].Image.sprite.texture);

            // The third shirt toggle picks White, and the first head toggle picks Hair1 in Black,
            // which hides Hair2.
            Host.ClickObject(menu.Find("BodyTop").GetComponentsInChildren<Toggle>()[2].gameObject);
            Host.ClickObject(menu.Find("Head").GetComponentsInChildren<Toggle>()[0].gameObject);
            Assert.Equal("LiaModel Hair1:Black Shirt:White", Worn(preview));
            Assert.Equal(new[] { "Hair:1000", "Shirt:001" }, new[] { "Head", "BodyTop" }.Select(g => Rows(menu, g)));
            // The change is already held in PlayerAvatar.UserAvatarDto before Save is pressed.
            Assert.Equal("Lia Hair1:0 Shirt:2", Indexes(World.PlayerAvatar.UserAvatarDto));

            Click(menu, "Save");
            Host.Frame();
            Assert.Null(Popup("AvatarMenu"));
            Assert.False(World.MenuPopupManager.IsSubMenuOpened);
            // Saving finishes asynchronously, so the test waits until the store holds the new part
            // id before reading it back through ProfileApi.
            Host.RunUntil(() => Store.GetAvatar("alice").BodyPartIndexes.ContainsKey("Hair1"));
            UniTask<UserAvatarDto>.Awaiter read = World.ProfileApi.GetUserAvatar().GetAwaiter();
            Host.RunUntil(() => read.IsCompleted);
            Assert.Equal("Lia Hair1:0 Shirt:2", Indexes(read.GetResult()));
            Host.Frame();
            Assert.Equal("LiaModel Hair1:Black Shirt:White", Worn(World.PlayerAvatarEquipment.CurrentAvatar.transform.parent));
        }

        [Fact]
        public void AvatarMenuSwapsTheAvatarAndTurnsThePreview()
        {
            SignInWith(null);
            Transform menu = OpenAvatarMenu();
            // With nothing saved, the first avatar's toggle is the one on.
            Assert.Equal(new[] { true, false }, menu.Find("Avatars").GetComponentsInChildren<Toggle>().Select(t => t.isOn));

            Click(menu, "Avatars/Max");
            Host.Frame();
            Assert.Equal("Max", Text(menu, "Name"));
            Assert.Equal("MaxModel Cap:Red Coat:Green", Worn(menu.Find("Preview/Model")));
            // Switching avatar resets every part to material index 0 and applies the change to the
            // player, not only to the preview.
            Assert.Equal("Max Cap:0 Coat:0", Indexes(World.PlayerAvatar.UserAvatarDto));
            Assert.Equal("MaxModel Cap:Red Coat:Green", Worn(World.PlayerAvatarEquipment.CurrentAvatar.transform.parent));

            Click(menu, "Left");
            // Left turns the preview to 270 degrees about y, and Front turns it to 180.
            Assert.Equal(270f, menu.Find("Preview/Model").localEulerAngles.y, 3);
            Click(menu, "Front");
            Assert.Equal(180f, menu.Find("Preview/Model").localEulerAngles.y, 3);
        }
    }
}
