using System;
using System.IO;

namespace Server.General.Logger
{
	/// <summary>
	/// Appends each entry to Logs/[folder/]Log_yyyy_MM_dd.txt under the program's folder and closes
	/// the file at once.
	/// </summary>
	public class FileLogger : ILogger
	{
		/// <summary>
		/// Shared by all instances, which write the same files from socket callbacks.
		/// </summary>
		private static readonly object fileLock = new object();

		private string folder = "";

		public void InitLogger(string folder)
		{
			this.folder = folder;
		}

		public void Log(string message)
		{
			var directory = AppDomain.CurrentDomain.BaseDirectory + "/Logs/" + folder;

			lock (fileLock)
			{
				Directory.CreateDirectory(directory);
				File.AppendAllText(directory + "/Log_" + DateTime.Today.ToString("yyyy_MM_dd") + ".txt",
					String.Format("{0:HH:mm:ss.fff} {1}{2}", DateTime.Now, message, Environment.NewLine));
			}
		}

		public void LogException(Exception e)
		{
			Log(String.Format("{0}{1}{2}", e.Message, Environment.NewLine, e.StackTrace));
		}

		/// <summary>
		/// Holds nothing open, so the logger goes on logging after Dispose.
		/// </summary>
		public void Dispose()
		{
		}
	}
}
