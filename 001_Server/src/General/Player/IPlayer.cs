/*
 * Ties a player to an IClient, which InitPlayer sets up from a TcpClient.
 */
using Server.Network.Client;
using System.Net.Sockets;

namespace Server.General.Player
{
	public interface IPlayer
	{
		IClient Client { get; }

		void InitPlayer(TcpClient tcpClient);
	}
}
