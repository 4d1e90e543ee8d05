using LitJson;
using Zenmetor.AsyncNetworking.GarvaNix.MessageSerialization;

namespace Zenmetor.AsyncNetworking.GarvaNix
{
    /// <summary>
    /// Posts one notification from the executing user to every recipient of the message. Its body is the
    /// JSON of a NotificationMessageData: the dictionary of a DictionaryMessageData, or the text of a
    /// friendship invitation (which is also classified FRIENDSHIP_INVITATION).
    /// </summary>
    public class SendMessageRequest : Request, ISendMessageRequest
    {
        private UserIdentity _executingUser;
        private ClientMessage _message;

        public SendMessageRequest(GarvaNixAsyncNetworking networkingInstance, UserIdentity executingUser, ClientMessage message)
            : base(networkingInstance)
        {
            _executingUser = executingUser;
            _message = message;
        }

        protected override int messageProtocolVersion
        {
            get { return 2; }
        }

        protected override string serverUrlSuffix
        {
            get { return "/rest/v2/notification/v2/post"; }
        }

        protected override Message CreateRequestMessage()
        {
            Message message = base.CreateRequestMessage();

            Notification notification = new Notification();
            notification.senderId = _executingUser.userId;
            notification.origin = _executingUser.uniqueGameNick;
            notification.recipientType = "USER";
            // Like the factory, recipients must be UserIdentity objects.
            notification.recipientIds = new long[_message.recipient.Length];
            for (int i = 0; i < notification.recipientIds.Length; i++)
            {
                notification.recipientIds[i] = ((UserIdentity) _message.recipient[i]).userId;
            }

            NotificationMessageData body = new NotificationMessageData();
            if (_message.data is DictionaryMessageData)
            {
                body.dictionary = ((DictionaryMessageData) _message.data).dictionary;
            }
            if (_message.data is FriendshipInvitationMessageData)
            {
                body.text = ((FriendshipInvitationMessageData) _message.data).text;
                notification.classification = "FRIENDSHIP_INVITATION";
            }
            notification.body = JsonMapper.ToJson(body);

            PostNotificationContent content = new PostNotificationContent();
            content.notifications = new Notification[] { notification };
            message.content = content;
            return message;
        }
    }
}
