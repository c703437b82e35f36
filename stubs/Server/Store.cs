// Stand-in for the game server's storage: blocks and their zones, purchases, constructions, avatars,
// uploaded files and the hub's players, kept in memory.
using System.Text.Json;

namespace Server
{
    public record Vector3(float X, float Y, float Z);

    public record BlockDto(string Id, int Group);

    public record BuildingDto(string ModelId, string PackageId, string ModelUrl, string ModelUniqueId, Vector3 Position, Vector3 Rotation, Vector3 Scale);

    public record ConstructionDto(string BlockId, List<BuildingDto> Buildings);

    public record BuildingCountDto(string BlockId, int BuildingsCount);

    public record UserAvatarDto(string AvatarName, Dictionary<string, int> BodyPartIndexes);

    public record SettingDto(string Type, string Key, string Value);

    public record UserAssetDto(int AssetType, string BlockId, string FileName, string UniqueId, string FileUrl);

    public record PlayerInformation(string Id, string Wallet, Vector3 Position, float LookAt, float Speed, bool IsJumping, int AvatarId);

    public record World(List<PlayerInformation> PlayersInformation);

    public enum NotificationTypes
    {
        Server,
        Zone,
        User
    }

    public record Notification(string SenderId, string SenderName, string Text, DateTimeOffset Time, NotificationTypes NotificationType);

    public record ServerData(List<SettingDto> Settings, Dictionary<string, string> Billboards);

    public class Store
    {
        private class StoredFile
        {
            public string Wallet;
            public UserAssetDto Asset;
            public byte[] Bytes;
        }

        private class PendingUpload
        {
            public MemoryStream Buffer = new MemoryStream();
            public int Next;
        }

        private readonly object gate = new object();
        private readonly Dictionary<string, int> blockZones;
        private readonly HashSet<(string Wallet, string BlockId)> ownedBlocks = new();
        private readonly HashSet<(string Wallet, string BlockId)> torneZaPurchases = new();
        private readonly Dictionary<string, ConstructionDto> constructions = new();
        private readonly Dictionary<string, UserAvatarDto> avatars = new();
        private readonly Dictionary<string, StoredFile> files = new();
        private readonly Dictionary<(string Wallet, string UniqueId), PendingUpload> pendingUploads = new();
        private readonly Dictionary<string, PlayerInformation> players = new();
        private readonly Dictionary<string, string> playerZones = new();

        public ServerData Data { get; }

        public Store(string dataFolder)
        {
            Data = JsonSerializer.Deserialize<ServerData>(File.ReadAllText(Path.Combine(dataFolder, "data.json")));
            // Zones follow the client's GroupIdToZoneId: groups 1 to 5 are zone 1, then group n is zone n - 4.
            blockZones = JsonSerializer.Deserialize<List<BlockDto>>(File.ReadAllText(Path.Combine(dataFolder, "Blocks.json")))
                .ToDictionary(x => x.Id, x => x.Group <= 5 ? 1 : x.Group - 4);
        }

        // Purchase checks: nothing grants these but a call made in-process, by a test.
        public void GrantBlock(string wallet, string blockId)
        {
            lock (gate) ownedBlocks.Add((wallet, blockId));
        }

        public void GrantTorneZa(string wallet, string blockId)
        {
            lock (gate) torneZaPurchases.Add((wallet, blockId));
        }

        public bool Owns(string wallet, string blockId)
        {
            lock (gate) return ownedBlocks.Contains((wallet, blockId));
        }

        public List<string> OwnedBlocks(string wallet)
        {
            lock (gate) return ownedBlocks.Where(x => x.Wallet == wallet).Select(x => x.BlockId).Order().ToList();
        }

        public List<string> TorneZaBlocks(string wallet)
        {
            lock (gate) return torneZaPurchases.Where(x => x.Wallet == wallet).Select(x => x.BlockId).Order().ToList();
        }

        public bool HasTorneZa(string wallet, string blockId)
        {
            lock (gate) return torneZaPurchases.Contains((wallet, blockId));
        }

        public object Sync(string wallet)
        {
            return new { Wallet = wallet, Blocks = OwnedBlocks(wallet) };
        }

        public void SaveConstruction(ConstructionDto construction)
        {
            lock (gate) constructions[construction.BlockId] = construction;
        }

        public ConstructionDto GetConstruction(string blockId)
        {
            lock (gate) return constructions.TryGetValue(blockId, out ConstructionDto construction) ? WithModelUrls(construction) : null;
        }

        public List<ConstructionDto> GetConstructions(int zoneId)
        {
            lock (gate)
            {
                return constructions.Values
                    .Where(x => blockZones.TryGetValue(x.BlockId, out int zone) && zone == zoneId)
                    .Select(WithModelUrls)
                    .ToList();
            }
        }

        public List<BuildingCountDto> BuildingsCount()
        {
            lock (gate) return constructions.Values.Select(x => new BuildingCountDto(x.BlockId, x.Buildings?.Count ?? 0)).ToList();
        }

        public void SaveAvatar(string wallet, UserAvatarDto avatar)
        {
            lock (gate) avatars[wallet] = avatar;
        }

        public UserAvatarDto GetAvatar(string wallet)
        {
            lock (gate) return avatars.GetValueOrDefault(wallet);
        }

        /// <summary>
        /// Joins the chunks of one upload in order; the last one replaces the block's files with the
        /// joined file. Returns the stored asset after the last chunk, else null, or an error.
        /// </summary>
        public (UserAssetDto Asset, string Error) AddChunk(string wallet, UserAssetDto asset, int chunkIndex, int totalChunks, long fileSize, byte[] bytes)
        {
            lock (gate)
            {
                var key = (wallet, asset.UniqueId);
                if (chunkIndex == 0)
                {
                    pendingUploads[key] = new PendingUpload();
                }

                if (!pendingUploads.TryGetValue(key, out PendingUpload upload) || upload.Next != chunkIndex)
                {
                    pendingUploads.Remove(key);
                    return (null, $"chunk {chunkIndex} of {asset.UniqueId} is out of order");
                }

                upload.Buffer.Write(bytes);
                upload.Next++;
                if (upload.Next < totalChunks)
                {
                    return (null, null);
                }

                pendingUploads.Remove(key);
                if (upload.Buffer.Length != fileSize)
                {
                    return (null, $"received {upload.Buffer.Length} bytes of {fileSize}");
                }

                RemoveFiles(wallet, asset.BlockId, null);
                return (AddFile(wallet, asset, upload.Buffer.ToArray()), null);
            }
        }

        public UserAssetDto AddFile(string wallet, UserAssetDto asset, byte[] bytes)
        {
            lock (gate)
            {
                UserAssetDto stored = asset with { FileUrl = $"files/{Uri.EscapeDataString(asset.UniqueId)}/{Uri.EscapeDataString(asset.FileName)}" };
                files[asset.UniqueId] = new StoredFile { Wallet = wallet, Asset = stored, Bytes = bytes };
                return stored;
            }
        }

        /// <summary>
        /// Removes the wallet's files of a block, all of them when fileUrl is null; a fileUrl may be
        /// the relative FileUrl or the absolute URL built from it.
        /// </summary>
        public int RemoveFiles(string wallet, string blockId, string fileUrl)
        {
            lock (gate)
            {
                List<string> removed = files
                    .Where(x => x.Value.Wallet == wallet && x.Value.Asset.BlockId == blockId)
                    .Where(x => fileUrl == null || fileUrl == x.Value.Asset.FileUrl || fileUrl.EndsWith("/" + x.Value.Asset.FileUrl))
                    .Select(x => x.Key)
                    .ToList();
                removed.ForEach(x => files.Remove(x));
                return removed.Count;
            }
        }

        public List<UserAssetDto> Assets(string wallet, string[] blockIds)
        {
            lock (gate) return files.Values.Where(x => x.Wallet == wallet && blockIds.Contains(x.Asset.BlockId)).Select(x => x.Asset).ToList();
        }

        public byte[] FileBytes(string uniqueId, string fileName)
        {
            lock (gate) return files.TryGetValue(uniqueId, out StoredFile file) && file.Asset.FileName == fileName ? file.Bytes : null;
        }

        public long? FileSize(string uniqueId)
        {
            lock (gate) return files.TryGetValue(uniqueId, out StoredFile file) ? file.Bytes.Length : null;
        }

        // Uploaded models are named by their unique id; the server, not the client, gives their URL.
        private ConstructionDto WithModelUrls(ConstructionDto construction)
        {
            return construction with
            {
                Buildings = construction.Buildings?
                    .Select(x => x with { ModelUrl = x.ModelUniqueId != null && files.TryGetValue(x.ModelUniqueId, out StoredFile file) ? file.Asset.FileUrl : null })
                    .ToList()
            };
        }

        public void AddPlayer(string connectionId, string wallet)
        {
            lock (gate) players[connectionId] = new PlayerInformation(connectionId, wallet, new Vector3(0, 0, 0), 0, 0, false, 0);
        }

        /// <summary>
        /// Returns the zone the player was in.
        /// </summary>
        public string RemovePlayer(string connectionId)
        {
            lock (gate)
            {
                players.Remove(connectionId);
                playerZones.Remove(connectionId, out string zone);
                return zone;
            }
        }

        /// <summary>
        /// Returns the zone the player was in before.
        /// </summary>
        public string SetZone(string connectionId, string zone)
        {
            lock (gate)
            {
                playerZones.TryGetValue(connectionId, out string oldZone);
                playerZones[connectionId] = zone;
                return oldZone;
            }
        }

        public string Zone(string connectionId)
        {
            lock (gate) return playerZones.GetValueOrDefault(connectionId);
        }

        public PlayerInformation Player(string connectionId)
        {
            lock (gate) return players.GetValueOrDefault(connectionId);
        }

        /// <summary>
        /// Replaces the player's information with the changed one and returns the player's zone.
        /// </summary>
        public string UpdatePlayer(string connectionId, Func<PlayerInformation, PlayerInformation> change)
        {
            lock (gate)
            {
                players[connectionId] = change(players[connectionId]);
                return playerZones.GetValueOrDefault(connectionId);
            }
        }

        public World World(string zone)
        {
            lock (gate) return new World(playerZones.Where(x => x.Value == zone).Select(x => players[x.Key]).ToList());
        }
    }
}
