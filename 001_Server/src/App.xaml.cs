/*
 * At startup, builds the Autofac container, resolves IServerStartup inside a lifetime scope and
 * runs it; the scope is disposed once Run returns.
 */
using Autofac;
using Server.Configuration;
using Server.Startup;
using System.Windows;

namespace Server 
{
	/// <summary>
	/// Interaction logic for App.xaml
	/// </summary>
	public partial class App : Application 
	{
		protected override void OnStartup(StartupEventArgs e) 
		{
			base.OnStartup(e);
			var container = ContainerConfig.Configure();
			using (var scope = container.BeginLifetimeScope()) 
			{
				var app = scope.Resolve<IServerStartup>();
				app.Run();
			}
		}
	}
}
