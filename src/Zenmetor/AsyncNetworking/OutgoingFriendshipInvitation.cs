/*
 * Holds the alien user identity and the friendship invitation data for an outgoing invitation.
 */
namespace Zenmetor.AsyncNetworking
{
	public class OutgoingFriendshipInvitation
	{
		public IUserIdentity alien;

		public IFriendshipInvitationMessageData data;
	}
}
