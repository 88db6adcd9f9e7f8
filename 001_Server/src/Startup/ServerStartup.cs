/*
 * Starts the network listener, then loads the SQL connection string from
 * Configuration/SqlConfig.json, timing both, before showing the main window.
 */
using Server.Configuration;
using Server.General.Logger;
using Server.Network.Server;
using Server.Views;
using System;
using System.Diagnostics;
using System.Windows;

namespace Server.Startup 
{
    public class ServerStartup : IServerStartup
	{
		/// <summary>
		/// Default used unless the JSON file supplies a non-blank connection string.
		/// </summary>
		public static string ConnectionString { get; set; } = "Data Source = .; Initial Catalog = Warlords;" + "Integrated Security=true";

		private readonly Window mainWindow;
		private readonly IServer server;
		private readonly ISqlConfig sqlConfig;
		private readonly ILogger logger;

		public ServerStartup(MainWindow mainWindow, IServer server, ISqlConfig sqlConfig, ILogger logger)
		{
			this.mainWindow = mainWindow;
			this.server = server;
			this.sqlConfig = sqlConfig;
			this.logger = logger;
		}

		public void Initialize()
		{
			var sw = new Stopwatch();
			sw.Start();

			// The listener starts before the connection string is loaded, so clients can connect
			// while the default is still in place.
			server.InitNetwork();

			sqlConfig.LoadConnectionString(AppDomain.CurrentDomain.BaseDirectory + "/Configuration/SqlConfig.json");
			if (!String.IsNullOrWhiteSpace(sqlConfig.ConnectionString))
            {
				ConnectionString = sqlConfig.ConnectionString;
            }

			sw.Stop();

			logger.Log(String.Format("Server initialization finished in {0} ms.", sw.ElapsedMilliseconds));
		}

		public void Run() 
		{
			Initialize();

			mainWindow.Show();
		}
	}
}
