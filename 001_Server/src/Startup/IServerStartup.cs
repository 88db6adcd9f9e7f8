/*
 * Startup entry point with a single parameterless Run method.
 */
namespace Server.Startup
{
	public interface IServerStartup
	{
		void Run();
	}
}
