using Newtonsoft.Json;
using System.IO;

namespace Server.Configuration
{
	public class SqlConfig : ISqlConfig
	{
		public string ConnectionString { get; set; } = "";

		/// <summary>
		/// Reads the JSON file at the path and takes ConnectionString from its key of that name.
		/// </summary>
		public void LoadConnectionString(string path)
		{
			JsonConvert.PopulateObject(File.ReadAllText(path), this);
		}
	}
}
