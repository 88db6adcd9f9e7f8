/*
 * Wraps the IClient given by the constructor, and InitPlayer hands the accepted TcpClient to that
 * client's InitClient.
 */
using Server.Network.Client;
using System.Net.Sockets;

namespace Server.General.Player
{
	public class Player : IPlayer
	{
		public IClient Client { get; } = null;

		public Player(IClient client)
		{
			Client = client;
		}

		public void InitPlayer(TcpClient tcpClient)
		{
			Client.InitClient(tcpClient);
		}
	}
}
