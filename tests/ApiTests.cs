/*
 * Exercises the client Api objects held by World against a running local server, with its Store
 * seeded directly before each call, and drives each UniTask to completion with Host.RunUntil so
 * the requests progress through the same frame loop the game uses. Tests grant blocks, save
 * constructions or avatars through Store, call the Api methods, then compare returned DTOs, served
 * file bytes, upload progress reports and error log lines. The server is stopped in the last tests
 * so later calls fail, which is how the error callbacks and default results are reached.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using Belvevik.DTO;
using Cysharp.Threading.Tasks;
using StandIn;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The Api assets against the server stand-in, called as the program calls them.
    /// </summary>
    public class ApiTests : CityTest
    {
        /// <summary>
        /// The awaiter is taken once, before pumping, because a UniTask may be awaited only once;
        /// Host.RunUntil advances frames until IsCompleted, and GetResult then returns the value or
        /// rethrows the task's exception.
        /// </summary>
        private static T Run<T>(UniTask<T> task)
        {
            UniTask<T>.Awaiter awaiter = task.GetAwaiter();
            Host.RunUntil(() => awaiter.IsCompleted);
            return awaiter.GetResult();
        }

        /// <summary>
        /// Same pumping for tasks with no result; GetResult is still called so that a faulted task
        /// throws inside the test instead of being ignored.
        /// </summary>
        private static void Run(UniTask task)
        {
            UniTask.Awaiter awaiter = task.GetAwaiter();
            Host.RunUntil(() => awaiter.IsCompleted);
            awaiter.GetResult();
        }

        /// <summary>
        /// The download runs on the thread pool and the test blocks on Result, so it does not wait
        /// on frames from Host; it reads the file exactly as the server serves it over HTTP.
        /// </summary>
        private static byte[] Served(string url) => Task.Run(() => new HttpClient().GetByteArrayAsync(url)).Result;

        /// <summary>
        /// Lines logged by the error callback carry this prefix, so the count of matches is the
        /// count of failed requests.
        /// </summary>
        private static string[] Errors => Host.Log.Where(x => x.StartsWith("Error: error => ")).ToArray();

        /// <summary>
        /// Deterministic, non-constant bytes: each value is x*7 mod 251, so 0, 7, 14, and at index
        /// 36, 252 mod 251 = 1; results stay below 251, so the cast never truncates.
        /// </summary>
        private static byte[] Bytes(int length) => Enumerable.Range(0, length).Select(x => (byte)(x * 7 % 251)).ToArray();

        private static UserAssetDto Asset(string uniqueId) => new UserAssetDto { BlockId = "A1", FileName = "house.glb", UniqueId = uniqueId };

        private UserAssetDto Upload(UserAssetDto asset, byte[] bytes, System.Action<float> progress = null)
        {
            // RemoveAllAndUpload clears the block's earlier assets before uploading, which is why
            // only the newest unique id is listed afterwards.
            return Run(World.UserAssetApi.RemoveAllAndUpload(asset, bytes, progress));
        }

        [Fact]
        public void SettingsAreFetchedThenReadConvertedOrDefault()
        {
            // GetSetting reads only what GetSettings fetched, so the fetch must finish first; the
            // third argument is both the fallback and the type the value is converted to, so a
            // missing key returns 7.
            Run(World.SettingApi.GetSettings());

            Assert.Equal(2000, World.SettingApi.GetSetting("Construction", "MaxBuildingLimit", 0));
            Assert.True(World.SettingApi.GetSetting("UploadModel", "Enable", false));
            Assert.Equal("https://store.example/torneza", World.SettingApi.GetSetting("TorneZa", "ShopLink", ""));
            Assert.Equal(7, World.SettingApi.GetSetting("Construction", "Missing", 7));
        }

        [Fact]
        public void OwnedBlocksAndPurchasesAreNoneUntilGranted()
        {
            // The token names the wallet; with nothing granted, both the cached Blocks data and
            // the direct BuilderApi query report nothing.
            World.Token.SetToken("alice");
            Run(World.Blocks.GetUserData());
            Assert.Empty(World.Blocks.OwnedBlocksId);
            Assert.False(World.Blocks.HasTorneZa("A1"));
            Assert.False(Run(World.BuilderApi.HasTorneZa("A1")));

            // Bob's grant checks that only the token's wallet's blocks come back; GetUserData must
            // run again because the Blocks cache is not refreshed on its own.
            Store.GrantBlock("alice", "A1");
            Store.GrantTorneZa("alice", "A1");
            Store.GrantBlock("bob", "F1");
            Run(World.Blocks.GetUserData());

            Assert.Equal(new[] { "A1" }, World.Blocks.OwnedBlocksId);
            Assert.Equal("0xA1", World.Blocks.OwnedBlocksDto.Single().Address);
            Assert.True(World.Blocks.HasTorneZa("A1"));
            Assert.False(World.Blocks.HasTorneZa("F1"));
            Assert.True(Run(World.BuilderApi.HasTorneZa("A1")));
        }

        [Fact]
        public void ConstructionIsReadBackByBlockAndZoneWithAbsoluteModelUrls()
        {
            World.Token.SetToken("alice");
            Store.GrantBlock("alice", "A1");
            byte[] model = Bytes(1000);
            // Uploads the bytes under unique id m1, so the second building can refer to the file
            // by ModelUniqueId instead of a package model.
            Upload(Asset("m1"), model);
            var construction = new ConstructionDto
            {
                BlockId = "A1",
                Buildings = new List<BuildingDto>
                {
                    new BuildingDto { PackageId = "basic", ModelId = "box", Position = new Vector3(1, 0, 2), Rotation = new Vector3(0, 90, 0), Scale = new Vector3(1, 1, 1) },
                    new BuildingDto { ModelUniqueId = "m1", Position = new Vector3(-3, 0, 4), Rotation = new Vector3(0, 0, 0), Scale = new Vector3(2, 2, 2) }
                }
            };

            Assert.Contains("successfully", Run(World.BuilderApi.SaveConstruction(construction)));
            // B1 is not granted to alice, so this save returns null rather than the success
            // message.
            Assert.Null(Run(World.BuilderApi.SaveConstruction(new ConstructionDto { BlockId = "B1", Buildings = construction.Buildings })));

            ConstructionDto byBlock = Run(World.GameApi.GetConstruction("A1"));
            // Package buildings get no ModelUrl; uploaded ones get an absolute url under BaseUrl
            // that serves the same bytes that were uploaded.
            Assert.Null(byBlock.Buildings[0].ModelUrl);
            Assert.StartsWith(World.BuildSettings.BaseUrl + "/", byBlock.Buildings[1].ModelUrl);
            Assert.Equal(model, Served(byBlock.Buildings[1].ModelUrl));
            // Copying the url into the sent DTO makes the two ToString texts comparable, so every
            // other field must round-trip unchanged.
            construction.Buildings[1].ModelUrl = byBlock.Buildings[1].ModelUrl;
            Assert.Equal(construction.ToString(), byBlock.ToString());
            Assert.Null(Run(World.GameApi.GetConstruction("B1")));

            // Zone 1 returns the same single construction as the block query; zone 2 has none of
            // the saved blocks.
            ConstructionDto byZone = Run(World.GameApi.GetConstructions(1)).Single();
            Assert.Equal(byBlock.ToString(), byZone.ToString());
            Assert.Empty(Run(World.GameApi.GetConstructions(2)));
            BuildingCountDto count = Run(World.GameApi.GetBuildingsCount()).Single();
            Assert.Equal(("A1", 2), (count.BlockId, count.BuildingsCount));

            // A construction stored with null buildings must come back with null Buildings, not an
            // empty list.
            Store.SaveConstruction(new global::Server.ConstructionDto("A2", null));
            Assert.Null(Run(World.GameApi.GetConstructions(1)).Single(x => x.BlockId == "A2").Buildings);
        }

        [Fact]
        public void RemoveTakesTheModelUrlOfAFileWhoseNameHasASpace()
        {
            World.Token.SetToken("alice");
            Store.GrantBlock("alice", "A1");
            // The space in the file name checks that the url returned by GetConstruction, passed
            // to Remove unchanged, still maps back to the stored file.
            Upload(new UserAssetDto { BlockId = "A1", FileName = "my house.glb", UniqueId = "m1" }, Bytes(10));
            Store.SaveConstruction(new global::Server.ConstructionDto("A1", new() { new(null, null, null, "m1", new(0, 0, 0), new(0, 0, 0), new(1, 1, 1)) }));

            string url = Run(World.GameApi.GetConstruction("A1")).Buildings[0].ModelUrl;

            Assert.Equal("1 file(s) removed", Run(World.UserAssetApi.Remove("A1", url)));
        }

        [Fact]
        public void AvatarIsReadBackByTokenAndByWallet()
        {
            World.Token.SetToken("alice");
            var avatar = new UserAvatarDto { AvatarName = "Placeholder", BodyPartIndexes = new Dictionary<string, int> { { "Hair", 2 }, { "Shirt", 1 } } };

            Assert.Contains("successfully", Run(World.ProfileApi.SaveUserAvatar(avatar)));

            // Comparing serialized JSON checks the name and the part dictionary together; reading
            // by token and by wallet must agree, and an unknown wallet yields null.
            string saved = JsonSerializer.Serialize(avatar);
            Assert.Equal(saved, JsonSerializer.Serialize(Run(World.ProfileApi.GetUserAvatar())));
            Assert.Equal(saved, JsonSerializer.Serialize(Run(World.GameApi.GetUserAvatar("alice"))));
            Assert.Null(Run(World.GameApi.GetUserAvatar("bob")));
        }

        [Fact]
        public void WalletSyncAnswersForTheTokensWallet()
        {
            World.Token.SetToken("alice");
            Store.GrantBlock("alice", "A2");

            // Here the Sync reply is a JsonElement; it names the token's wallet and lists its
            // granted blocks as a raw JSON array.
            var reply = (JsonElement)Run(World.WalletApi.Sync());

            Assert.Equal("alice", reply.GetProperty("Wallet").GetString());
            Assert.Equal("[\"A2\"]", reply.GetProperty("Blocks").GetRawText());
        }

        [Fact]
        public void BillboardUrlComesFromTheServerData()
        {
            Assert.Equal("https://video.example/billboard2.mp4", Run(World.GameApi.GetBillboardUrl("Billboard2")));
        }

        [Fact]
        public void FileOverOneMegabyteGoesInThreeChunksAndIsServedBackJoined()
        {
            World.Token.SetToken("alice");
            Store.GrantBlock("alice", "A1");
            // An earlier asset on the same block, so the final listing proves the new upload
            // removed it.
            Upload(Asset("old"), Bytes(10));
            byte[] file = Bytes(1_200_000);
            var progress = new List<float>();

            // 1,200,000 bytes go in three chunks, and progress is reported after each one: 1/3,
            // 2/3, then 1.
            UserAssetDto reply = Upload(Asset("new"), file, progress.Add);

            Assert.Equal(new[] { 1f / 3, 2f / 3, 1f }, progress);
            Assert.Equal(("A1", "house.glb", "new"), (reply.BlockId, reply.FileName, reply.UniqueId));
            Assert.Equal(1_200_000L, Run(World.GameApi.GetModelFileSize("new")));
            Assert.Equal(file, Served(World.BuildSettings.BaseUrl + "/files/new/house.glb"));
            Assert.Equal(new[] { "new" }, Run(World.UserAssetApi.GetUserAssets(new[] { "A1" })).Select(x => x.UniqueId));
            // No error lines means every chunk was accepted.
            Assert.Empty(Errors);
        }

        [Fact]
        public void ServerDownRunsTheErrorCallbackAndGivesDefault()
        {
            World.Token.SetToken("alice");
            // StopAsync runs on the thread pool and is waited on, so the server is down before any
            // of the calls below.
            Task.Run(() => Server.StopAsync()).Wait();
            var progress = new List<float>();

            Assert.Null(Run(World.GameApi.GetBillboardUrl("Billboard1")));
            Assert.Null(Run(World.BuilderApi.SaveConstruction(new ConstructionDto { BlockId = "A1", Buildings = new List<BuildingDto>() })));
            // A failed single-chunk upload still reports progress 1 once, as the progress
            // assertion shows, and returns null.
            Assert.Null(Upload(Asset("m1"), Bytes(1000), progress.Add));
            Assert.Null(Run(World.GameApi.GetConstructions(1)));

            // Four failed calls give four error callback lines.
            Assert.Equal(4, Errors.Length);
            Assert.Equal(new[] { 1f }, progress);

            // After a failed fetch, SyncData still leaves an empty list for zone 1 rather than
            // leaving the zone without an entry.
            Run(World.Constructions.SyncData(1));
            Assert.Empty(World.Constructions.ConstructionsDto[1]);
        }

        [Fact]
        public void FailingChunkStopsTheChunksAfterIt()
        {
            World.Token.SetToken("alice");
            Store.GrantBlock("alice", "A1");
            var progress = new List<float>();

            // The server stops while the first progress report is handled; the expected null
            // reply, two reports and single error show that no chunk after the failing one is
            // sent.
            UserAssetDto reply = Upload(Asset("m1"), Bytes(1_200_000), x =>
            {
                progress.Add(x);
                if (progress.Count == 1) Task.Run(() => Server.StopAsync()).Wait();
            });

            Assert.Null(reply);
            Assert.Equal(new[] { 1f / 3, 2f / 3 }, progress);
            Assert.Single(Errors);
        }
    }
}
