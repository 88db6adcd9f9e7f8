/*
 * Starts one server for the whole class through the container, then drives it with real loopback
 * TcpClients and checks the static ServerTcp.Players map and the log files. The server, the
 * clients list and the Logs folder are shared by all tests. Most waits are SpinUntil calls bounded
 * by timeout, polling a log line or Players, because the server reacts to the sockets on its own
 * schedule. Cleanup closes the clients, waits for the server's disconnect entries, then deletes
 * Logs.
 */
using Autofac;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Server.Configuration;
using Server.General;
using Server.Messages;
using Server.Network.Server;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Server.UnitTests.Network
{
    /// <summary>
    /// The server's network jobs, through the container's IServer and real clients on loopback.
    /// Each test's clients bind their own loopback address, which the server keys its players by.
    /// </summary>
    [TestClass]
    public class ServerTcpTests
    {
        /// <summary>
        /// Bounds every wait; an asserted condition not met in this time fails the test instead of
        /// hanging it.
        /// </summary>
        private static readonly TimeSpan timeout = TimeSpan.FromSeconds(10);
        /// <summary>
        /// Same root as FileLogger's Logs folder, so the tests read what the server writes.
        /// </summary>
        private static readonly string logs = AppDomain.CurrentDomain.BaseDirectory + "/Logs/";
        private static readonly List<TcpClient> clients = new List<TcpClient>();

        [ClassInitialize]
        public static void StartServer(TestContext context)
        {
            // InitNetwork runs once for the class, before any test connects to port 5555.
            ContainerConfig.Configure().Resolve<IServer>().InitNetwork();
        }

        [ClassCleanup(ClassCleanupBehavior.EndOfClass)]
        public static void StopClients()
        {
            clients.ForEach(client => client.Close());

            // The server logs each disconnect last, after the client's own log.
            foreach (var address in new[] { "127.0.0.2", "127.0.0.3", "127.0.0.4", "127.0.0.5" })
            {
                // The result is not asserted, so a missing entry only costs the timeout and
                // cleanup goes on.
                SpinWait.SpinUntil(() => ReadLog("").Contains("Player from ip " + address + " is disconnected."), timeout);
            }
            // Runs after the waits, so the disconnect entries are in before the recursive delete
            // removes Logs and every per-address subfolder.
            Directory.Delete(logs, true);
        }

        private static string ReadLog(string folder)
        {
            // Mirrors FileLogger's path for today: an empty folder gives the server-wide log, an
            // address gives that connection's log.
            var file = logs + folder + "/Log_" + DateTime.Today.ToString("yyyy_MM_dd") + ".txt";
            // A missing file reads as empty, so SpinUntil keeps polling until the server creates
            // it.
            return File.Exists(file) ? File.ReadAllText(file) : "";
        }

        private static TcpClient Connect(string address)
        {
            // Port 0 lets the OS choose the local port while the address stays fixed, and Players
            // is keyed by that address.
            var client = new TcpClient(new IPEndPoint(IPAddress.Parse(address), 0));
            clients.Add(client);
            client.Connect(IPAddress.Loopback, 5555);
            // Returns only once the player is registered; for a turned-away duplicate the key
            // already exists, so this passes at once.
            Assert.IsTrue(SpinWait.SpinUntil(() => ServerTcp.Players.ContainsKey(address), timeout));
            return client;
        }

        [TestMethod]
        public void Connect_SecondClientFromSameAddress_FirstKeptSecondTurnedAway()
        {
            Connect("127.0.0.2");
            var player = ServerTcp.Players["127.0.0.2"];

            Connect("127.0.0.2");

            Assert.IsTrue(SpinWait.SpinUntil(() => ReadLog("").Contains("There is already a client connected from this machine."), timeout));
            // Same instance, so the second connection neither replaced nor re-added the entry.
            Assert.AreSame(player, ServerTcp.Players["127.0.0.2"]);
        }

        [TestMethod]
        public void Receive_MessageThenForeignBytesAndType_MessageReadOthersRefused()
        {
            var stream = Connect("127.0.0.3").GetStream();

            // The format is the type name, then "|||", then that type's XML, all encrypted in one
            // write.
            stream.Write(Encryptor.Encrypt("Server.Messages.AccountMessage|||"
                + "<AccountMessage><Module>Account</Module><Data>From client.</Data></AccountMessage>"));
            Assert.IsTrue(SpinWait.SpinUntil(() => ReadLog("127.0.0.3").Contains("Message received"), timeout));

            // Not a whole AES block, so Decrypt throws; the message before it is handled by then.
            stream.Write(new byte[] { 1, 2, 3, 4, 5 });
            // The logged stack trace names Encryptor.Decrypt, which is how the failure is found.
            Assert.IsTrue(SpinWait.SpinUntil(() => ReadLog("127.0.0.3").Contains("Encryptor.Decrypt"), timeout));
            // Checked here so that the later line can only come from the refused type.
            Assert.IsFalse(ReadLog("127.0.0.3").Contains("Something went wrong"));

            // Still reading: a type that is not an IMessage is refused.
            stream.Write(Encryptor.Encrypt("System.String|||<string>From client.</string>"));
            Assert.IsTrue(SpinWait.SpinUntil(() => ReadLog("127.0.0.3").Contains("Something went wrong"), timeout));
        }

        [TestMethod]
        public void Send_AccountMessage_ClientDecryptsTypeAndXml()
        {
            var client = Connect("127.0.0.4");
            client.ReceiveTimeout = (int)timeout.TotalMilliseconds;

            ServerTcp.Players["127.0.0.4"].Client.Send(new AccountMessage { Data = "To client." });

            var buffer = new byte[4096];
            // A single Read is taken to hold the whole encrypted reply.
            var length = client.GetStream().Read(buffer, 0, buffer.Length);
            // The range keeps only the bytes read, because Decrypt takes exactly one encrypted
            // message.
            var text = Encryptor.Decrypt(buffer[..length]);
            StringAssert.StartsWith(text, "Server.Messages.AccountMessage|||");
            StringAssert.Contains(text, "<Data>To client.</Data>");
        }

        [TestMethod]
        public void Disconnect_ClientCloses_RemovedFromPlayers()
        {
            var client = Connect("127.0.0.5");

            client.Close();

            Assert.IsTrue(SpinWait.SpinUntil(() => !ServerTcp.Players.ContainsKey("127.0.0.5"), timeout));

            // Closed before the server starts reading: the disconnect is seen inside Start.
            var early = new TcpClient(new IPEndPoint(IPAddress.Parse("127.0.0.6"), 0));
            // Not made through Connect, which would wait for a Players entry that this test
            // expects never to stay.
            early.Connect(IPAddress.Loopback, 5555);
            early.Close();
            Assert.IsTrue(SpinWait.SpinUntil(() => ReadLog("").Contains("Player from ip 127.0.0.6 is disconnected."), timeout));
            Assert.IsFalse(ServerTcp.Players.ContainsKey("127.0.0.6"));
        }
    }
}
