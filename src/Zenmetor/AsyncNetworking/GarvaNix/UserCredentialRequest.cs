using Zenmetor.AsyncNetworking.GarvaNix.MessageSerialization;

namespace Zenmetor.AsyncNetworking.GarvaNix
{
    /// <summary>
    /// Shared part of user creation and login: the credential goes in the authorization (the nick as its
    /// handle, the password as its external id, under the networking object's authority), and the reply's
    /// userId and avatarId make the user's identity.
    /// </summary>
    public abstract class UserCredentialRequest : Request
    {
        private GarvaNixAsyncNetworking _networkingInstance;
        private string _uniqueGameNick;
        private string _password;
        private UserIdentity _userIdentity;

        protected UserCredentialRequest(GarvaNixAsyncNetworking networkingInstance, string uniqueGameNick, string password)
            : base(networkingInstance)
        {
            _networkingInstance = networkingInstance;
            _uniqueGameNick = uniqueGameNick;
            _password = password;
        }

        public IUserIdentity userIdentity
        {
            get { return _userIdentity; }
        }

        protected override int messageProtocolVersion
        {
            get { return 2; }
        }

        protected override Message CreateRequestMessage()
        {
            Message message = base.CreateRequestMessage();
            message.header.authorization.credential = new Credential();
            message.header.authorization.credential.authority = _networkingInstance.authority;
            message.header.authorization.credential.handle = _uniqueGameNick;
            message.header.authorization.credential.externalId = _password;
            return message;
        }

        protected override bool OnResponse(Response response)
        {
            ResponseContent content = response.message.content;
            if (content.userId > 0 && content.avatarId > 0)
            {
                _userIdentity = new UserIdentity(_uniqueGameNick, (long)content.userId, (int)content.avatarId);
                status = RequestStatus.Success;
            }
            else
            {
                FailedWithError(GENERAL_FAILURE_CODE_STRING, "Invalid userId or avatarId");
            }
            return false;
        }
    }
}
