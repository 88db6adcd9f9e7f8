using Server.General.Player;
using System.Collections.Generic;

namespace Server.Network.Server
{
	public interface IServer
	{
		void InitNetwork();

		/// <summary>
		/// Static property on the interface; ServerTcp declares its own separate Players, which is
		/// the one filled.
		/// </summary>
		public static Dictionary<string, IPlayer> Players { get; set; }
	}
}
