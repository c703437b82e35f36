using System;
using Core;
using Cysharp.Threading.Tasks;
using Microsoft.AspNetCore.SignalR.Client;
using UnityEngine;

namespace SignalR
{
    /// <summary>
    /// Hub connection held by an asset. Hub messages arrive on other threads, so every handler is
    /// handed to the frame thread through the dispatcher.
    /// </summary>
    public abstract class SignalRClient : BaseScriptableObject
    {
        [SerializeField] private DispatcherManager dispatcherManager;

        private HubConnection connection;

        /// <summary>
        /// Raised with the connection id once connected, on the frame thread that called Connect.
        /// </summary>
        public event Action<SignalRClient, string> Connected;

        public bool IsConnected => connection?.State == HubConnectionState.Connected;

        public string ConnectionId => connection?.ConnectionId;

        /// <summary>
        /// The token is sent as the Authorization header exactly as given, so it carries its own
        /// "Bearer " prefix.
        /// </summary>
        public async UniTask Connect(string url, string token)
        {
            connection = new HubConnectionBuilder()
                .WithUrl(url, options => options.Headers["Authorization"] = token)
                .Build();
            await connection.StartAsync();
            Connected?.Invoke(this, connection.ConnectionId);
        }

        public async UniTask Disconnect()
        {
            if (connection == null) return;
            await connection.DisposeAsync();
            connection = null;
        }

        /// <summary>
        /// Must be called on the frame thread after Connect; the handler runs at the dispatcher's
        /// next Update.
        /// </summary>
        public void On<T>(string method, Action<T> handler)
        {
            connection.On<T>(method, dispatcherManager.RegisterMainThread(handler));
        }

        /// <summary>
        /// Sends without waiting for the hub; nothing is sent before Connect.
        /// </summary>
        public void Invoke(string method, params object[] args)
        {
            connection?.SendCoreAsync(method, args);
        }
    }
}
