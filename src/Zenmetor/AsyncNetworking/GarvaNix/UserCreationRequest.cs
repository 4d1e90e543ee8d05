namespace Zenmetor.AsyncNetworking.GarvaNix
{
    /// <summary>
    /// Creates the user; a nick that is taken fails with GARVANIX_USER_ALREADY_EXISTS (the server's
    /// USER_ALREADY_EXISTS error).
    /// </summary>
    public class UserCreationRequest : UserCredentialRequest, IUserCreationRequest
    {
        public UserCreationRequest(GarvaNixAsyncNetworking networkingInstance, string uniqueGameNick, string password)
            : base(networkingInstance, uniqueGameNick, password)
        {
        }

        protected override string serverUrlSuffix
        {
            get { return "/rest/v2/user/v2/create"; }
        }
    }
}
