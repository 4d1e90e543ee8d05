/*
 * Looks up a user by unique game nick with a protocol-version-2 request to the user info endpoint.
 * CreateRequestMessage adds one proxy credential whose external id and handle are both the nick,
 * under the networking instance's authority. OnResponse turns the first returned credential into a
 * UserIdentity that carries the nick, the user id and the first avatar id. userIdentity returns
 * the executing user, while user stays null until a lookup succeeds.
 */
namespace Zenmetor.AsyncNetworking.GarvaNix
{
	public class FindUserByNickRequest : Request, IFindUserByNickRequest
	{
		public const string USER_DOESNT_EXISTS_FAILURE_CODE_STRING = "GARVANIX_USER_DOESNT_EXISTS";
		
		private UserIdentity _executingUser;
		private UserIdentity _user;
		private GarvaNixAsyncNetworking _networkingInstance;
		private string _uniqueGameNick;

		public FindUserByNickRequest(GarvaNixAsyncNetworking networkingInstance, UserIdentity executingUser, string uniqueGameNick)
		: base(networkingInstance)
		{
			_networkingInstance = networkingInstance;
			_executingUser = executingUser;
			_uniqueGameNick = uniqueGameNick;
		}

		public IUserIdentity userIdentity {
			get { return _executingUser; }
		}

		public IUserIdentity user {
			get { return _user; }
		}

		protected override int messageProtocolVersion {
			get {
				return 2;
			}
		}
		
		protected override string serverUrlSuffix {
			get {
				return "/rest/v2/user/v2/info";
			}
		}

		/// <summary>
		/// Keeps the base message and replaces its proxy list with exactly one authorization entry
		/// built from the nick.
		/// </summary>
		protected override  MessageSerialization.Message CreateRequestMessage()
		{
			MessageSerialization.Message message = base.CreateRequestMessage();

			message.header.authorization.proxies = new MessageSerialization.Authorization[1];
			message.header.authorization.proxies[0] = new MessageSerialization.Authorization();
			message.header.authorization.proxies[0].credential = new MessageSerialization.Credential();
			message.header.authorization.proxies[0].credential.externalId = _uniqueGameNick;
			message.header.authorization.proxies[0].credential.handle = _uniqueGameNick;
			message.header.authorization.proxies[0].credential.authority = _networkingInstance.authority;

			return message;
		}

		protected override bool OnResponse(MessageSerialization.Response response) 
		{
			MessageSerialization.ResponseContent content = response.message.content;
			// Success needs a first credential whose user has a positive id and a first avatar
			// with a positive id. An empty credential list, a missing user, or a zero or negative
			// id leads to the general failure instead.
			if(content.credentials != null && content.credentials.Count > 0 && content.credentials[0].user != null && content.credentials[0].user.id != null &&
			   content.credentials[0].user.id > 0 && content.credentials[0].user.avatars != null && content.credentials[0].user.avatars.Count > 0 && 
			   content.credentials[0].user.avatars[0].id > 0) {
				_user = new UserIdentity(_uniqueGameNick, (long)content.credentials[0].user.id, content.credentials[0].user.avatars[0].id);
				status = RequestStatus.Success;
			} else {
				FailedWithError(GENERAL_FAILURE_CODE_STRING, "Invalid userId or avatarId");
			}

			return false;
		}
	}
}
