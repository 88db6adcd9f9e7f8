/*
 * A message exposes the Module it belongs to, read-only through this interface.
 */
namespace Server.Messages
{
	public interface IMessage
	{
		Module Module { get; }
	}
}
