using LitJson;
using Zenmetor.AsyncNetworking.GarvaNix.MessageSerialization;

namespace Zenmetor.AsyncNetworking.GarvaNix
{
    /// <summary>
    /// Polls the notifications addressed to the executing user and turns each into a ServerMessage
    /// (pass them to CreateDismissMessagesRequest to acknowledge them). A body with a text is a
    /// friendship invitation, any other body a dictionary message.
    /// </summary>
    public class ReceiveMessagesRequest : Request, IReceiveMessagesRequest
    {
        private UserIdentity _executingUser;
        private ServerMessage[] _messages;

        public ReceiveMessagesRequest(GarvaNixAsyncNetworking networkingInstance, UserIdentity executingUser)
            : base(networkingInstance)
        {
            _executingUser = executingUser;
        }

        /// <summary>
        /// The messages of the last reply; empty when there were none.
        /// </summary>
        public ServerMessage[] messages
        {
            get { return _messages; }
        }

        protected override int messageProtocolVersion
        {
            get { return 2; }
        }

        protected override string serverUrlSuffix
        {
            get { return "/rest/v2/notification/v2/poll"; }
        }

        protected override Message CreateRequestMessage()
        {
            Message message = base.CreateRequestMessage();
            PollNotificationsContent content = new PollNotificationsContent();
            content.recipientType = "USER";
            content.recipientId = _executingUser.userId;
            message.content = content;
            return message;
        }

        protected override bool OnResponse(Response response)
        {
            ResponseNotification[] notifications = response.message.content.notifications;
            ServerMessage[] messages = new ServerMessage[notifications == null ? 0 : notifications.Length];
            for (int i = 0; i < messages.Length; i++)
            {
                NotificationMessageData body = JsonMapper.ToObject<NotificationMessageData>(notifications[i].body);
                messages[i] = new ServerMessage();
                messages[i].notificationId = notifications[i].notificationId;
                messages[i].origin = notifications[i].origin;
                if (body.text != null)
                {
                    messages[i].data = new FriendshipInvitationMessageData(body.text);
                }
                else
                {
                    DictionaryMessageData data = new DictionaryMessageData();
                    data.dictionary = body.dictionary;
                    messages[i].data = data;
                }
            }
            _messages = messages;
            status = RequestStatus.Success;
            return false;
        }
    }
}
