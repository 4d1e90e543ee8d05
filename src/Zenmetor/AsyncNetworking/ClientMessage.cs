/*
 * Pairs an array of recipient identities with the message data being sent.
 */
namespace Zenmetor.AsyncNetworking
{
	public class ClientMessage 
	{
		public IUserIdentity[] recipient{ get; set; }

		public IMessageData data{ get; set; }
	}
}
