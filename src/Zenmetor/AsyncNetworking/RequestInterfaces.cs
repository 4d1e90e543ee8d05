/*
 * Marker interfaces naming each request kind; only creation and login add a member, the identity
 * the server returned.
 */
namespace Zenmetor.AsyncNetworking
{
	public interface IUserCreationRequest : IRequest
	{
		/// <summary>
		/// Stays null until a reply carries a positive user id and avatar id.
		/// </summary>
		IUserIdentity userIdentity { get; }
	}

	public interface IUserLoginRequest : IRequest
	{
		IUserIdentity userIdentity { get; }
	}

	public interface IReadSaveDataRequest : IRequest {}
	public interface IWriteSaveDataRequest : IRequest {}
	public interface IReadAlienSaveDataRequest : IRequest {}
	public interface IWriteAlienSaveDataRequest : IRequest {}
	public interface ISendMessageRequest : IRequest {}
	public interface IReceiveMessagesRequest : IRequest {}
	public interface IDismissMessagesRequest : IRequest {}
	public interface IFindUserByNickRequest : IRequest {}
	public interface IGetFriendsRequest : IRequest {}
	public interface IOutgoingFriendshipInvitationsRequest : IRequest {}
}
