// Stand-in for the game's web API and multiplayer hub server: ApiUrl is <root>/api, BaseUrl is <root>
// (uploaded files under files/), MultiplayerUrl is <root>/hub. Runs alone or in-process for the tests.
using System.Text.Json;

namespace Server
{
    public static class ServerApp
    {
        public static void Main(string[] args)
        {
            Build(args).Run();
        }

        /// <summary>
        /// Starts a server on the url, for example http://127.0.0.1:0 for a free port; the bound
        /// address is then in app.Urls. StopAsync stops it.
        /// </summary>
        public static async Task<WebApplication> StartAsync(string url)
        {
            WebApplication app = Build(new[] { "--urls", url });
            await app.StartAsync();
            return app;
        }

        public static Store Store(this WebApplication app)
        {
            return app.Services.GetRequiredService<Store>();
        }

        /// <summary>
        /// The caller's wallet: the token of the "Bearer token" Authorization header, null without one.
        /// </summary>
        public static string Wallet(HttpRequest request)
        {
            string header = request.Headers.Authorization.ToString();
            return header.StartsWith("Bearer ") && header.Length > "Bearer ".Length ? header["Bearer ".Length..] : null;
        }

        public static WebApplication Build(string[] args)
        {
            WebApplicationBuilder builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.Services.AddSingleton(new Store(Path.Combine(AppContext.BaseDirectory, "ServerData")));
            builder.Services.ConfigureHttpJsonOptions(options => options.SerializerOptions.PropertyNamingPolicy = null);
            builder.Services.AddSignalR().AddJsonProtocol(options => options.PayloadSerializerOptions.PropertyNamingPolicy = null);

            WebApplication app = builder.Build();
            MapApi(app.MapGroup("/api"));
            app.MapMethods("/files/{uniqueId}/{fileName}", new[] { "GET", "HEAD" }, (string uniqueId, string fileName, Store store) =>
                store.FileBytes(uniqueId, fileName) is byte[] bytes
                    ? Results.File(bytes, fileName.EndsWith(".glb") ? "model/gltf-binary" : "application/octet-stream")
                    : Results.NotFound());
            app.MapHub<GameHub>("/hub");
            return app;
        }

        private static void MapApi(RouteGroupBuilder api)
        {
            RouteGroupBuilder game = api.MapGroup("/Game");
            game.MapGet("/GetConstruction", (string blockId, Store store) => Results.Json(store.GetConstruction(blockId)));
            game.MapGet("/GetConstructions", (int zoneId, Store store) => Results.Json(store.GetConstructions(zoneId)));
            game.MapGet("/GetBuildingsCount", (Store store) => Results.Json(store.BuildingsCount()));
            game.MapGet("/GetBillboardUrl", (string billboardId, Store store) => Results.Json(store.Data.Billboards.GetValueOrDefault(billboardId, "")));
            game.MapGet("/GetUserAvatar", (string wallet, Store store) => Results.Json(store.GetAvatar(wallet)));
            game.MapGet("/GetModelFileSize", (string modelUniqueId, Store store) =>
                store.FileSize(modelUniqueId) is long size ? Results.Json(size) : Results.Json($"no file {modelUniqueId}", statusCode: 404));

            api.MapGet("/Setting/GetSettings", (Store store) => Results.Json(store.Data.Settings));

            // The routes below act for the caller, the wallet named by the token.
            RouteGroupBuilder signedIn = api.MapGroup("");
            signedIn.AddEndpointFilter(async (context, next) => Wallet(context.HttpContext.Request) == null ? Results.Unauthorized() : await next(context));

            signedIn.MapGet("/Wallet/Sync", (HttpRequest request, Store store) => Results.Json(store.Sync(Wallet(request))));

            signedIn.MapGet("/Builder/GetBlocks", (HttpRequest request, Store store) => Results.Json(store.OwnedBlocks(Wallet(request))));
            signedIn.MapGet("/Builder/HasTorneZa", (string blockTitle, HttpRequest request, Store store) => Results.Json(store.HasTorneZa(Wallet(request), blockTitle)));
            signedIn.MapGet("/Builder/GetBlocksWithTorneZa", (HttpRequest request, Store store) => Results.Json(store.TorneZaBlocks(Wallet(request))));
            signedIn.MapPost("/Builder/SaveConstruction", (ConstructionDto construction, HttpRequest request, Store store) =>
            {
                if (construction?.BlockId == null)
                {
                    return Results.Json("a construction needs a BlockId", statusCode: 400);
                }
                if (!store.Owns(Wallet(request), construction.BlockId))
                {
                    return Results.Json($"block {construction.BlockId} is not yours", statusCode: 403);
                }
                store.SaveConstruction(construction);
                return Results.Json($"construction of block {construction.BlockId} saved successfully");
            });

            signedIn.MapPost("/Profile/SaveUserAvatar", (UserAvatarDto avatar, HttpRequest request, Store store) =>
            {
                store.SaveAvatar(Wallet(request), avatar);
                return Results.Json($"avatar {avatar.AvatarName} saved successfully");
            });
            signedIn.MapGet("/Profile/GetUserAvatar", (HttpRequest request, Store store) => Results.Json(store.GetAvatar(Wallet(request))));

            signedIn.MapPost("/UserAsset/RemoveAllAndUpload", (HttpRequest request, Store store) => Upload(request, store, (wallet, asset, bytes, form) =>
            {
                int chunkIndex = int.Parse(form["chunkIndex"]);
                int totalChunks = int.Parse(form["totalChunks"]);
                (UserAssetDto stored, string error) = store.AddChunk(wallet, asset, chunkIndex, totalChunks, long.Parse(form["fileSize"]), bytes);
                if (error != null)
                {
                    return Results.Json(error, statusCode: 400);
                }
                return stored != null ? Results.Json(stored) : Results.Json($"chunk {chunkIndex + 1} of {totalChunks} received");
            }));
            signedIn.MapPost("/UserAsset/Upload", (HttpRequest request, Store store) => Upload(request, store, (wallet, asset, bytes, form) =>
                Results.Json(store.AddFile(wallet, asset, bytes).FileUrl)));
            signedIn.MapGet("/UserAsset/GetUserAssets", (string[] blocksId, HttpRequest request, Store store) => Results.Json(store.Assets(Wallet(request), blocksId)));
            signedIn.MapGet("/UserAsset/Remove", (string blockId, string fileUrl, HttpRequest request, Store store) =>
                Results.Json($"{store.RemoveFiles(Wallet(request), blockId, fileUrl)} file(s) removed"));
            signedIn.MapGet("/UserAsset/RemoveAll", (string blockId, HttpRequest request, Store store) =>
                Results.Json($"{store.RemoveFiles(Wallet(request), blockId, null)} file(s) removed"));
        }

        /// <summary>
        /// Reads a multipart upload: the "file" section and the "metadata" section (a UserAssetDto),
        /// for a block that the caller owns.
        /// </summary>
        private static async Task<IResult> Upload(HttpRequest request, Store store, Func<string, UserAssetDto, byte[], IFormCollection, IResult> receive)
        {
            IFormCollection form = await request.ReadFormAsync();
            IFormFile file = form.Files["file"];
            UserAssetDto asset = JsonSerializer.Deserialize<UserAssetDto>(form["metadata"].ToString());
            if (file == null || asset?.BlockId == null || asset.FileName == null || asset.UniqueId == null)
            {
                return Results.Json("an upload needs a file and metadata with BlockId, FileName and UniqueId", statusCode: 400);
            }
            string wallet = Wallet(request);
            if (!store.Owns(wallet, asset.BlockId))
            {
                return Results.Json($"block {asset.BlockId} is not yours", statusCode: 403);
            }
            using MemoryStream bytes = new MemoryStream();
            await file.CopyToAsync(bytes);
            return receive(wallet, asset, bytes.ToArray(), form);
        }
    }
}
