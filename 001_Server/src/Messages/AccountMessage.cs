/*
 * An IMessage for the Account module that carries a Data string, null by default.
 */
namespace Server.Messages
{
	public class AccountMessage : IMessage
	{
		public Module Module { get; set; } = Module.Account;
		public string Data { get; set; } = null;
	}
}
