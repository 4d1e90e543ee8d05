/*
 * Lists the operations a client can start: creating an account, logging in, reading and writing
 * one's own or another user's save data, sending, receiving and dismissing messages, and finding a
 * user by nick.
 */
using System.Collections.Generic;

namespace Zenmetor.AsyncNetworking
{
	/// <summary>
	/// Creates the requests; each one talks to the server only when it is executed.
	/// </summary>
	public interface IAsyncNetworking
	{
		IUserCreationRequest CreateUserCreationRequest(string uniqueGameNick, string password);
		IUserLoginRequest CreateUserLoginRequest(string uniqueGameNick, string password);
		IReadSaveDataRequest CreateReadSaveDataRequest(IUserIdentity executingUser, string[] keys);
		IWriteSaveDataRequest CreateWriteSaveDataRequest(IUserIdentity executingUser, Dictionary<string, object> data);
		IReadAlienSaveDataRequest CreateReadAlienSaveDataRequest(IUserIdentity executingUser, IUserIdentity alien, string[] keys);
		IWriteAlienSaveDataRequest CreateWriteAlienSaveDataRequest(IUserIdentity executingUser, IUserIdentity alien, Dictionary<string, object> data);
		/// <summary>
		/// Each recipient should be a UserIdentity, because the GarvaNix request casts each one to
		/// read its user id.
		/// </summary>
		ISendMessageRequest CreateSendMessageRequest(IUserIdentity executingUser, ClientMessage message);
		IReceiveMessagesRequest CreateReceiveMessagesRequest(IUserIdentity executingUser);
		IDismissMessagesRequest CreateDismissMessagesRequest(IUserIdentity executingUser, IServerMessage[] messages);
		IFindUserByNickRequest CreateFindUserByNickRequest(IUserIdentity executingUser, string uniqueGameNick);
		/// <summary>
		/// Returns the plain send-message type, since an invitation is a message whose data is a
		/// friendship invitation.
		/// </summary>
		ISendMessageRequest CreateSendFriendshipInvitationRequest(IUserIdentity executingUser, IUserIdentity alien, string text);
	}
}
