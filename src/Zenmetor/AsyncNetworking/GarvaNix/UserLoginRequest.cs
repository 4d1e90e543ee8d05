/*
 * Logs an existing user in: UserCredentialRequest builds the credential message and reads the
 * identity from the reply, posted to the login path.
 */
namespace Zenmetor.AsyncNetworking.GarvaNix
{
    public class UserLoginRequest : UserCredentialRequest, IUserLoginRequest
    {
        public UserLoginRequest(GarvaNixAsyncNetworking networkingInstance, string uniqueGameNick, string password)
            : base(networkingInstance, uniqueGameNick, password)
        {
        }

        protected override string serverUrlSuffix
        {
            get { return "/rest/v2/user/v2/login"; }
        }
    }
}
