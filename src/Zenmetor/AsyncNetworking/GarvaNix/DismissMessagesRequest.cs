/*
 * Builds a protocol-version-2 request to the notification ack endpoint that acknowledges a set of
 * server messages for the executing user. The base Request creates the message envelope, and this
 * class fills its content with the recipient's user id and the notification ids of the given
 * messages.
 */
using Zenmetor.AsyncNetworking.GarvaNix.MessageSerialization;


namespace Zenmetor.AsyncNetworking.GarvaNix
{
	public class DismissMessagesRequest : Request, IDismissMessagesRequest 
	{
		private UserIdentity _executingUser;
		private ServerMessage[] _messages;

		public DismissMessagesRequest(GarvaNixAsyncNetworking networkingInstance, UserIdentity executingUser, ServerMessage[] clientMessages)
		: base(networkingInstance)
		{
			_executingUser = executingUser;
			_messages = clientMessages;
		}

		protected override int messageProtocolVersion {
			get {
				return 2;
			}
		}
		
		protected override string serverUrlSuffix {
			get {
				return "/rest/v2/notification/v2/ack";
			}
		}
		
		/// <summary>
		/// Copies each message's notification id into an array of the same length and order. For
		/// example, messages with ids 7 and 9 give [7, 9], and an empty message array gives an
		/// empty id list.
		/// </summary>
		protected override  MessageSerialization.Message CreateRequestMessage()
		{
			MessageSerialization.Message message = base.CreateRequestMessage();

			message.content = new AckNotificationsContent();
			AckNotificationsContent content = (AckNotificationsContent) message.content;

			content.recipientId = _executingUser.userId;
			content.notificationIds = new long[_messages.Length];
			for(int i=0; i<content.notificationIds.Length;i++) {
				content.notificationIds[i] = _messages[i].notificationId;
			}

			return message;
		}
	}
}
