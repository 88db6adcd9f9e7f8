namespace Server.Messages
{
	/// <summary>
	/// The part of the game that a message is for.
	/// </summary>
	public enum Module
	{
		Account
	}
}
