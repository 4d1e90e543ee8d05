namespace Zenmetor.AsyncNetworking
{
	public interface IUserIdentity {}

	/// <summary>
	/// A user as the server knows it: the nick, the user id and the id of the user's avatar.
	/// </summary>
	public class UserIdentity : IUserIdentity
	{
		public UserIdentity(string uniqueGameNick, long userId, int avatarId)
		{
			this.uniqueGameNick = uniqueGameNick;
			this.userId = userId;
			this.avatarId = avatarId;
		}

		public string uniqueGameNick { get; private set; }
		public long userId { get; private set; }
		public int avatarId { get; private set; }
	}
}
