/*
 * Wraps one accepted TcpClient. InitClient records the remote address and must run before Start,
 * which begins a chain of asynchronous reads on the socket's stream. Each completed read is
 * copied, decrypted, split at the first separator into a type name and an XML body, and
 * deserialized into an IMessage. Send reverses that path, prefixing the message type's full name
 * before encrypting. A zero-length read or any read error disposes the client, which closes the
 * socket and raises OnClientDisconnected with the IP.
 */
using Server.General;
using Server.General.Logger;
using Server.Messages;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Xml;
using System.Xml.Serialization;

namespace Server.Network.Client 
{
	public class ClientTcp : IClient, IDisposable 
	{
		public event EventHandler<OnClientDisconnectedEventArgs> OnClientDisconnected;

		public string Ip { get; set; } = "";
		public int Port { get; set; } = 0;

		/// <summary>
		/// Used for the socket's send and receive buffer sizes and for the length of readBuff.
		/// </summary>
		private const int bufferSize = 4096;
		/// <summary>
		/// Divides the type name from the XML body on the wire, as in
		/// "Namespace.Type|||&lt;xml…&gt;".
		/// </summary>
		private const string separator = "|||";

		private ILogger logger = null;
		private TcpClient socket = null;
		private NetworkStream stream = null;
		private byte[] readBuff = null;

		public ClientTcp(ILogger logger) 
		{
			this.logger = logger;
		}

		public void InitClient(TcpClient tcpClient) 
		{
			socket = tcpClient ?? throw new ArgumentNullException();

			var endpoint = (IPEndPoint)socket.Client.RemoteEndPoint;

			Ip = endpoint.Address.ToString();
			Port = endpoint.Port;

			logger.InitLogger(Ip);
		}

		public void Start() 
		{
			socket.SendBufferSize = bufferSize;
			socket.ReceiveBufferSize = bufferSize;

			stream = socket.GetStream();
			readBuff = new byte[bufferSize];

			// Reads up to bufferSize, the length of readBuff; ReceiveBufferSize may report more
			// than was set (Linux doubles it).
			stream.BeginRead(readBuff, 0, bufferSize, ReceiveDataCallback, null);
			logger.Log("Client is connected.");
		}

		private void ReceiveDataCallback(IAsyncResult ar)
		{
			try
			{
				var length = stream.EndRead(ar);

				// A zero-byte read means the remote side closed the connection, so the client is
				// disposed and the read chain ends.
				if (length <= 0) 
				{
					Dispose();
					return;
				}

				// Copied out because readBuff is reused by the next BeginRead.
				var data = new byte[length];
				Array.Copy(readBuff, 0, data, 0, length);

				HandleData(data);

				// The next read starts only after HandleData returns, so one client's data is
				// handled in order, one read at a time.
				stream.BeginRead(readBuff, 0, bufferSize, ReceiveDataCallback, null);
			}
			catch(Exception e)
			{
				logger.LogException(e);
				Dispose();
			}
		}

		private IMessage Deserialize(string xml)
        {
			IMessage message = null;

			// If the separator is missing, IndexOf returns -1, Substring throws, and HandleData
			// catches and logs the exception.
			var type = xml.Substring(0, xml.IndexOf(separator));
			xml = xml.Substring(xml.IndexOf(separator) + separator.Length);

			var messageType = Type.GetType(type);
			// A name that does not resolve, or names a type that is not an IMessage, yields null,
			// which HandleData logs as not processed.
			if (messageType == null || !typeof(IMessage).IsAssignableFrom(messageType))
			{
				return null;
			}

			var serializer = new XmlSerializer(messageType);
			using (TextReader reader = new StringReader(xml))
			{
				message = (IMessage)serializer.Deserialize(reader);
			}

			return message;
		}

		public void HandleData(byte[] data)
		{
			try
			{

				// Each call treats its bytes as one whole message.
				if (data != null)
				{
					var text = Encryptor.Decrypt(data);
					if (!String.IsNullOrWhiteSpace(text))
					{
						logger.Log("Message received from the server: " + text + ".");

						var message = Deserialize(text);

						if(message != null)
                        {
							HandleMessage(message);
							return;
                        }
					}
				}

				logger.Log("Something went wrong, so the message was not processed.");
			}
			catch (Exception e)
			{
				logger.LogException(e);
			}
		}

		private void HandleMessage(IMessage message)
        {
			switch(message.Module)
            {
				default:
					break;
            }
		}

		private string Serialize(IMessage message)
        {
			string xml = "";
			
			var serializer = new XmlSerializer(message.GetType());
			using (var stringWriter = new StringWriter())
			{
				using (var writer = XmlWriter.Create(stringWriter))
				{
					serializer.Serialize(writer, message);
					xml = stringWriter.ToString();
				}
			}

			return xml;
		}

		/// <summary>
		/// Before Start the stream is null; the resulting exception is caught and logged here.
		/// </summary>
		public void Send(IMessage message)
		{
			try
			{
				if (stream.CanWrite && message != null)
				{
					string xml = Serialize(message);
					if (!String.IsNullOrWhiteSpace(xml))
					{
						// Builds the same "FullName|||xml" layout that Deserialize splits apart.
						string text = message.GetType().FullName + separator + xml;

						byte[] data = Encryptor.Encrypt(text);
						stream.BeginWrite(data, 0, data.Length, null, null);

						logger.Log("Message sent: " + text);
						return;
					}
				}

				logger.Log("Something went wrong, so the message was not sent.");
			}
			catch (Exception e)
			{
				logger.LogException(e);
			}
		}

		public void Dispose()
		{
			logger.Log("Client is disconnected.");
			logger.Dispose();

			stream.Close();
			socket.Close();

			socket = null;

			// Raised last, after the logger and socket are closed; the event carries the IP the
			// client was keyed by.
			OnClientDisconnected(this, new OnClientDisconnectedEventArgs(Ip));
		}
	}

	public class OnClientDisconnectedEventArgs : EventArgs
	{
		public string Ip { get; set; }
		public OnClientDisconnectedEventArgs(string ip) 
		{
			Ip = ip;
		}
	}
}
