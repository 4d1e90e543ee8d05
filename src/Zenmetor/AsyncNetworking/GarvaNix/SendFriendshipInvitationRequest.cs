namespace Zenmetor.AsyncNetworking.GarvaNix
{
    /// <summary>
    /// A message to the alien whose data is a friendship invitation with the given text.
    /// </summary>
    public class SendFriendshipInvitationRequest : SendMessageRequest
    {
        public SendFriendshipInvitationRequest(GarvaNixAsyncNetworking networkingInstance, UserIdentity executingUser, UserIdentity alien, string text)
            : base(networkingInstance, executingUser, CreateInvitation(alien, text))
        {
        }

        private static ClientMessage CreateInvitation(UserIdentity alien, string text)
        {
            ClientMessage message = new ClientMessage();
            message.recipient = new IUserIdentity[] { alien };
            message.data = new FriendshipInvitationMessageData(text);
            return message;
        }
    }
}
