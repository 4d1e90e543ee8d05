/*
 * Carries a friendship invitation's text, stored unchecked by the constructor and exposed
 * read-only, so null passes through.
 */
using System.Xml.Serialization;

namespace Zenmetor.AsyncNetworking.GarvaNix
{
    public class FriendshipInvitationMessageData : IMessageData, IFriendshipInvitationMessageData
    {
        private string _text;

        public FriendshipInvitationMessageData(string text)
        {
            _text = text;
        }

        public string text
        {
            get { return _text; }
        }
    }
}
