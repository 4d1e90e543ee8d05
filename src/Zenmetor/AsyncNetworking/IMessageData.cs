/*
 * Marker interfaces for the data a message carries; they declare no members.
 */
namespace Zenmetor.AsyncNetworking
{
	public interface IMessageData {}

	public interface IFriendshipInvitationMessageData {}
}
