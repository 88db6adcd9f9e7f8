using Autofac;
using Server.Configuration;
using Server.General.Logger;
using Server.General.Player;
using Server.Network.Client;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Server.Network.Server 
{
	public class ServerTcp : IServer 
    {
		private TcpListener socket = null;
		private readonly ILogger logger = null;

		public ServerTcp(ILogger logger) 
        {
			this.logger = logger;
		}

		public void InitNetwork() 
        {
			// Listens on every local interface, port 5555.
			socket = new TcpListener(IPAddress.Any, 5555);
			socket.Start();

			socket.BeginAcceptTcpClient(ClientConnectCallback, null);
		}

		private void ClientConnectCallback(IAsyncResult ar) 
        {
			var socketClient = socket.EndAcceptTcpClient(ar);
			// Re-arms accept at once so further clients are taken while this one is set up.
			socket.BeginAcceptTcpClient(ClientConnectCallback, null);

			socketClient.NoDelay = false;

			try
            {
				// A fresh container per connection gives each player its own client and logger
				// instances.
				var container = ContainerConfig.Configure();
				IPlayer player = container.Resolve<IPlayer>();
				player.InitPlayer(socketClient);

				// Keyed by IP only, so a second connection from the same address throws
				// ArgumentException here and is rejected. The lock keeps the connect and disconnect
				// callbacks, which run on pool threads, from changing Players at once.
				lock (Players)
				{
					Players.Add(player.Client.Ip, player);
					// The handler is attached before Start, so a disconnect during startup reaches it.
					Players[player.Client.Ip].Client.OnClientDisconnected += Client_OnClientDisconnected;
					Players[player.Client.Ip].Client.Start();
				}

				logger.Log(String.Format("Player has connected from {0} on port {1}.", player.Client.Ip, player.Client.Port));
			}
			catch (ArgumentNullException e)
			{
				logger.Log("The incoming socket from the client is null.");
				logger.LogException(e);
			}
			catch (ArgumentException e)
			{
				logger.Log("There is already a client connected from this machine.");
				logger.LogException(e);
				socketClient.Close();
			}
		}

		private void Client_OnClientDisconnected(object sender, OnClientDisconnectedEventArgs e)
		{
			// Removing a missing key returns false without throwing.
			lock (Players)
			{
				Players.Remove(e.Ip);
			}
			logger.Log("Player from ip " + e.Ip + " is disconnected.");
		}

		public static Dictionary<string, IPlayer> Players { get; set; } = new Dictionary<string, IPlayer>();
	}
}
