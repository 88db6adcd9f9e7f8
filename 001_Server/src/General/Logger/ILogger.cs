using System;

namespace Server.General.Logger
{
	public interface ILogger : IDisposable
	{
		/// <summary>
		/// Sets the folder under Logs that the entries go to.
		/// </summary>
		void InitLogger(string folder);

		void Log(string message);

		void LogException(Exception e);
	}
}
