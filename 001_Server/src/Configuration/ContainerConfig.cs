using Autofac;
using Server.General.Logger;
using Server.General.Player;
using Server.Network.Client;
using Server.Network.Server;
#if WINDOWS
using Server.Startup;
using Server.Views;
#endif

namespace Server.Configuration
{
	public static class ContainerConfig
	{
		/// <summary>
		/// Builds a new container on each call.
		/// </summary>
		public static IContainer Configure()
		{
			var builder = new ContainerBuilder();

#if WINDOWS
			builder.RegisterType<MainWindow>().AsSelf();
			builder.RegisterType<ServerStartup>().As<IServerStartup>();
#endif
			builder.RegisterType<ServerTcp>().As<IServer>();
			builder.RegisterType<SqlConfig>().As<ISqlConfig>();
			builder.RegisterType<FileLogger>().As<ILogger>();
			builder.RegisterType<ClientTcp>().As<IClient>();
			builder.RegisterType<Player>().As<IPlayer>();

			return builder.Build();
		}
	}
}
