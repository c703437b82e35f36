// Stand-in for the game's multiplayer SignalR hub: players by connection, zones as groups, "GameUpdate"
// world snapshots of a zone after each change to it, and "Notification" chat messages.
using Microsoft.AspNetCore.SignalR;

namespace Server
{
    public class GameHub : Hub
    {
        private readonly Store store;

        public GameHub(Store store)
        {
            this.store = store;
        }

        public override async Task OnConnectedAsync()
        {
            string wallet = ServerApp.Wallet(Context.GetHttpContext().Request);
            if (wallet == null)
            {
                Context.Abort();
                return;
            }
            store.AddPlayer(Context.ConnectionId, wallet);
            await base.OnConnectedAsync();
        }

        public override async Task OnDisconnectedAsync(Exception exception)
        {
            await SendWorld(store.RemovePlayer(Context.ConnectionId));
            await base.OnDisconnectedAsync(exception);
        }

        public async Task JoinZone(string zoneName)
        {
            string oldZone = store.SetZone(Context.ConnectionId, zoneName);
            if (oldZone != null && oldZone != zoneName)
            {
                await Groups.RemoveFromGroupAsync(Context.ConnectionId, oldZone);
                await SendWorld(oldZone);
            }
            await Groups.AddToGroupAsync(Context.ConnectionId, zoneName);
            await SendWorld(zoneName);
        }

        public async Task ChooseAvatar(int avatarId)
        {
            await SendWorld(store.UpdatePlayer(Context.ConnectionId, x => x with { AvatarId = avatarId }));
        }

        public async Task Move(float x, float y, float z, float lookY, float speed)
        {
            await SendWorld(store.UpdatePlayer(Context.ConnectionId, player => player with { Position = new Vector3(x, y, z), LookAt = lookY, Speed = speed, IsJumping = false }));
        }

        public async Task Jump()
        {
            await SendWorld(store.UpdatePlayer(Context.ConnectionId, x => x with { IsJumping = true }));
        }

        public async Task SendToAll(string message)
        {
            await Clients.All.SendAsync("Notification", Note(message, NotificationTypes.Server));
        }

        public async Task SendToZone(string message)
        {
            string zone = store.Zone(Context.ConnectionId);
            if (zone != null)
            {
                await Clients.Group(zone).SendAsync("Notification", Note(message, NotificationTypes.Zone));
            }
        }

        public async Task SendToUser(string receiverId, string message)
        {
            await Clients.Client(receiverId).SendAsync("Notification", Note(message, NotificationTypes.User));
        }

        private Notification Note(string message, NotificationTypes type)
        {
            return new Notification(Context.ConnectionId, store.Player(Context.ConnectionId).Wallet, message, DateTimeOffset.Now, type);
        }

        private async Task SendWorld(string zone)
        {
            if (zone != null)
            {
                await Clients.Group(zone).SendAsync("GameUpdate", store.World(zone));
            }
        }
    }
}
