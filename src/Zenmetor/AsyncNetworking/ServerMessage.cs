namespace Zenmetor.AsyncNetworking
{
	public interface IServerMessage {}

	/// <summary>
	/// A message received from the server: its notification id (used to dismiss it), the sender's
	/// nick and the data sent.
	/// </summary>
	public class ServerMessage : IServerMessage
	{
		public long notificationId { get; set; }
		public string origin { get; set; }
		public IMessageData data { get; set; }
	}
}
