/*
 * Saves constructions on the in-process server and checks how the city shows them once the player
 * steps into block A1's loading collider. It covers placing pack boxes over more than one frame,
 * keeping or reloading a block, dropping a block whose building list is null, and recreating the
 * defer agent. It also covers loading an uploaded GLB model by its id and skipping constructions
 * outside the current zone. Each test saves data before the city starts or before a manual
 * SyncBlockData, and moves the player with the Step helper to trigger loading.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Threading.Tasks;
using City.Construction;
using Cysharp.Threading.Tasks;
using StandIn;
using UnityEngine;
using Xunit;
using ServerBuilding = Server.BuildingDto;
using ServerConstruction = Server.ConstructionDto;
using ServerVector = Server.Vector3;

namespace Tests
{
    /// <summary>Constructions saved on the server, shown in the city when the player steps into a block's loading collider.</summary>
    public class ConstructionTests : CityTest
    {
        /// <summary>
        /// With a divider of (1, 2, 4), the boxes' scale of (2, 2, 2) becomes a local scale of (2,
        /// 1, 0.5), so a swapped or shared axis would show in the asserts.
        /// </summary>
        public ConstructionTests()
        {
            // An uneven divider, so FixScale shows it divides each axis by its own.
            Host.Set(World.ConstructionsLoader, "scaleDivider", new Vector3(1f, 2f, 4f));
        }

        /// <summary>
        /// A 2×2×2 pack box on the line z = -10, placed at the given x and turned about y by the
        /// given yaw.
        /// </summary>
        private static ServerBuilding Box(float x, float yaw = 0f) => new ServerBuilding("box", "basic", null, null, new ServerVector(x, 0f, -10f), new ServerVector(0f, yaw, 0f), new ServerVector(2f, 2f, 2f));

        private void Save(params ServerBuilding[] buildings) => Store.SaveConstruction(new ServerConstruction("A1", buildings.ToList()));

        /// <summary>
        /// Read again on each use, so it follows block A1's current detail.
        /// </summary>
        private ConstructionViewer Viewer => World.Blocks.GetBlockDetail("A1").ConstructionViewer;

        /// <summary>Signs in as Login does once it has the token, and waits for the city with zone 1 and
        /// a physics step with the player at the spawn, outside block A1's loading collider.</summary>
        private void StartCity()
        {
            StartCityAs("alice");
            Host.Frame();
        }

        /// <summary>Moves the player from the spawn beside block A1 into its loading collider (or back out).</summary>
        private static void Step(float x)
        {
            // Step(3) enters the collider from the spawn and Step(-3) leaves it again. The frame
            // after the move lets the trigger react.
            GameObject.Find("Player").GetComponent<CharacterController>().Move(new Vector3(x, 0f, 0f));
            Host.Frame();
        }

        /// <summary>
        /// Unity's Vector3 == allows a tiny tolerance, so this tolerates float error while printing
        /// both vectors when it fails.
        /// </summary>
        private static void AssertNear(Vector3 expected, Vector3 actual) => Assert.True(expected == actual, expected + " != " + actual);

        [Fact]
        public void PackModelsArePlacedOnEnteringTheBlockWithinTheFrameBudget()
        {
            // Eight boxes at x -7, -5, …, 7, all turned 90 degrees.
            Save(Enumerable.Range(0, 8).Select(i => Box(-7f + 2f * i, 90f)).ToArray());
            StartCity();
            Step(3f);
            Host.RunUntil(() => Viewer.transform.childCount > 0);
            // The first frame with any children has only six, and all eight appear a frame later,
            // so placement is spread across frames.
            Assert.Equal(6, Viewer.transform.childCount);
            Host.Frame();

            Assert.Equal(8, Viewer.transform.childCount);
            Transform first = Viewer.transform.GetChild(0);
            AssertNear(new Vector3(-7f, 0f, -10f), first.position);
            Assert.Equal(90f, first.eulerAngles.y, 3);
            // The first box sits where it was saved, with the 90-degree yaw kept. Its scale of (2,
            // 2, 2) is divided by (1, 2, 4) to give (2, 1, 0.5).
            AssertNear(new Vector3(2f, 1f, 0.5f), first.localScale);
        }

        [Fact]
        public void TheSameConstructionIsKeptAndAChangedOneIsLoadedAfresh()
        {
            Save(Box(0f));
            StartCity();
            Step(3f);
            Host.RunUntil(() => Viewer.transform.childCount == 1);
            Transform first = Viewer.transform.GetChild(0);
            // Leaving and re-entering with unchanged server data, then waiting three seconds,
            // leaves the very same single child, so an unchanged construction is not rebuilt.
            Step(-3f);
            Step(3f);
            Host.RunFor(3f);
            Assert.Equal(new[] { first }, Viewer.transform.Cast<Transform>());

            Save(Box(-4f), Box(4f));
            // The sync is called directly because entering the collider again does not fetch the
            // changed data by itself. Re-entering afterwards replaces the old child with the two
            // new boxes.
            UniTask sync = World.Constructions.SyncBlockData(1, "A1");
            Host.RunUntil(() => sync.Status != UniTaskStatus.Pending);
            Step(-3f);
            Step(3f);
            // Unity reports a destroyed object as equal to null, so first == null confirms the old
            // box was destroyed and not just moved.
            Host.RunUntil(() => first == null && Viewer.transform.childCount == 2);

            World.Blocks.GetBlockDetail("A1").HideConstructionsAndModels();
            Assert.False(Viewer.transform.GetChild(0).gameObject.activeInHierarchy);
            World.Blocks.GetBlockDetail("A1").ShowConstructionsAndModels();
            Assert.True(Viewer.transform.GetChild(0).gameObject.activeInHierarchy);
        }

        [Fact]
        public void ABlockSyncWithNoBuildingListDropsTheBlock()
        {
            Save(Box(0f));
            StartCity();
            // A construction with a null building list is stored. The sync must still succeed and
            // then leave no construction recorded for zone 1, block A1.
            Store.SaveConstruction(new ServerConstruction("A1", null));
            UniTask sync = World.Constructions.SyncBlockData(1, "A1");
            Host.RunUntil(() => sync.Status != UniTaskStatus.Pending);
            Assert.Equal(UniTaskStatus.Succeeded, sync.Status);
            Assert.Null(World.Constructions.GetConstructionDto(1, "A1"));
        }

        [Fact]
        public void TheDeferAgentIsMadeAgainOnceItsObjectIsDestroyed()
        {
            // The cast to Component makes the check use Unity's ==, which treats a destroyed
            // object as null. After one frame a live agent must exist again.
            Object.Destroy(((Component)World.DeferAgent.DeferAgent).gameObject);
            Host.Frame();
            Assert.True((Component)World.DeferAgent.DeferAgent != null);
        }

        [Fact]
        public void AnUploadedModelLoadsByItsUrlWithMeshCollidersOnTheBuilderModelLayer()
        {
            // The upload below is sent as alice for block A1, so alice is given that block first.
            Store.GrantBlock("alice", "A1");
            // Nine floats are three vertices, one triangle, which is the vertex count asserted
            // later.
            Upload("model-1", Glb.Of(new[] { 0f, 0f, 0f, 1f, 0f, 0f, 0f, 1f, 0f }));
            // A building with only an asset id and no pack fields, placed at (3, 0, -8) with a
            // 45-degree yaw and a scale of 2.
            Save(new ServerBuilding(null, null, null, "model-1", new ServerVector(3f, 0f, -8f), new ServerVector(0f, 45f, 0f), new ServerVector(2f, 2f, 2f)));
            StartCity();
            Step(3f);
            Host.RunUntil(() => Viewer.GetComponentInChildren<MeshCollider>() != null);

            Transform model = Viewer.transform.Find("UserModel");
            AssertNear(new Vector3(3f, 0f, -8f), model.position);
            Assert.Equal(45f, model.eulerAngles.y, 3);
            AssertNear(new Vector3(2f, 1f, 0.5f), model.localScale);
            MeshFilter mesh = model.GetComponentInChildren<MeshFilter>();
            Assert.Equal(3, mesh.sharedMesh.vertices.Length);
            // The collider uses the same mesh object as the filter rather than a separate one.
            Assert.Same(mesh.sharedMesh, mesh.GetComponent<MeshCollider>().sharedMesh);
            Assert.All(model.GetComponentsInChildren<Transform>(), part => Assert.Equal(LayerMask.NameToLayer("BuilderModel"), part.gameObject.layer));
        }

        [Fact]
        public void TheLoaderDropsConstructionsOutsideTheCurrentZone()
        {
            StartCity();
            // A1 lies in the zone the city starts in and F1 does not, so only A1's construction is
            // expected to load.
            Transform inZone = new GameObject("A1").transform, outside = new GameObject("F1").transform;
            World.ConstructionsLoader.LoadModel(outside, ClientConstruction("F1"));
            World.ConstructionsLoader.LoadModel(inZone, ClientConstruction("A1"));

            // F1's load was issued first, so once A1 has its box, F1 still having none shows it
            // was dropped and not just slower.
            Host.RunUntil(() => inZone.childCount == 1);
            Assert.Equal(0, outside.childCount);
        }

        /// <summary>The client's form of a one-box construction, as the API hands it over.</summary>
        private static Belvevik.DTO.ConstructionDto ClientConstruction(string blockId) =>
            JsonSerializer.Deserialize<Belvevik.DTO.ConstructionDto>(JsonSerializer.Serialize(new ServerConstruction(blockId, new List<ServerBuilding> { Box(0f) })));

        private void Upload(string uniqueId, byte[] glb)
        {
            // A multipart body holding the GLB bytes as "file" and the asset metadata as JSON,
            // with the block and id the building refers to.
            var form = new MultipartFormDataContent
            {
                { new ByteArrayContent(glb), "file", "model.glb" },
                { new StringContent(JsonSerializer.Serialize(new Server.UserAssetDto(0, "A1", "model.glb", uniqueId, null))), "metadata" }
            };
            var request = new HttpRequestMessage(HttpMethod.Post, Root + "/api/UserAsset/Upload") { Content = form };
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", "alice");
            // The request is sent from a pool thread and blocked on there, since continuations on
            // the frame context would only run when frames are pumped.
            Assert.True(Task.Run(() => new HttpClient().SendAsync(request)).Result.IsSuccessStatusCode);
        }

    }
}
