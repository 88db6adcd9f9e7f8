/*
 * Wraps one TcpClient: InitClient takes it, Start runs it, Send writes IMessages, and
 * OnClientDisconnected signals its end.
 */
using Server.Messages;
using System;
using System.Net.Sockets;

namespace Server.Network.Client
{
	public interface IClient
	{
		event EventHandler<OnClientDisconnectedEventArgs> OnClientDisconnected;

		string Ip { get; }
		int Port { get; }

		void InitClient(TcpClient tcpClient);

		void Start();

		void Send(IMessage message);
	}
}
