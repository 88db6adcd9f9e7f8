/*
 * Exposes a connection string that LoadConnectionString fills from a file path.
 */
namespace Server.Configuration
{
	public interface ISqlConfig
	{
		string ConnectionString { get; }

		void LoadConnectionString(string path);
	}
}
