using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using Zenmetor.AsyncNetworking.GarvaNix.MessageSerialization;

namespace Zenmetor.AsyncNetworking.GarvaNix
{
    /// <summary>
    /// Polls the notifications addressed to the executing user and turns each into a ServerMessage
    /// (pass them to CreateDismissMessagesRequest to acknowledge them). A body with a text is a
    /// friendship invitation, any other body a dictionary message. The body is read as JsonData:
    /// LitJson cannot fill the object values of a Dictionary&lt;string, object&gt; with lists or objects.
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
                JsonData body = JsonMapper.ToObject(notifications[i].body);
                messages[i] = new ServerMessage();
                messages[i].notificationId = notifications[i].notificationId;
                messages[i].origin = notifications[i].origin;
                if (body.ContainsKey("text") && body["text"] != null)
                {
                    messages[i].data = new FriendshipInvitationMessageData((string)body["text"]);
                }
                else
                {
                    DictionaryMessageData data = new DictionaryMessageData();
                    data.dictionary = body.ContainsKey("dictionary") ? (Dictionary<string, object>)Plain(body["dictionary"]) : null;
                    messages[i].data = data;
                }
            }
            _messages = messages;
            status = RequestStatus.Success;
            return false;
        }

        // A JSON value as plain objects: lists as List<object>, objects as Dictionary<string, object>.
        private static object Plain(JsonData json)
        {
            if (json == null) return null;
            switch (json.GetJsonType())
            {
                case JsonType.Array: return ((IList)json).Cast<JsonData>().Select(Plain).ToList();
                case JsonType.Object: return json.Keys.ToDictionary(key => key, key => Plain(json[key]));
                case JsonType.String: return (string)json;
                case JsonType.Int: return (int)json;
                case JsonType.Long: return (long)json;
                case JsonType.Double: return (double)json;
                default: return (bool)json;
            }
        }
    }
}
