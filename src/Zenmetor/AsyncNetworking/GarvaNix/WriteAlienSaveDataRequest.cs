using System.Collections.Generic;
using Zenmetor.AsyncNetworking.GarvaNix.MessageSerialization;

namespace Zenmetor.AsyncNetworking.GarvaNix
{
    /// <summary>
    /// The two steps of WriteSaveDataRequest (read the mutation, then write), made on the alien's
    /// collection: the alien's avatar is the authorization's proxy, as in ReadAlienSaveDataRequest, and
    /// the written collection carries the alien's avatar id.
    /// </summary>
    public class WriteAlienSaveDataRequest : WriteSaveDataRequest, IWriteAlienSaveDataRequest
    {
        private UserIdentity _alien;

        public WriteAlienSaveDataRequest(GarvaNixAsyncNetworking networkingInstance, UserIdentity executingUser, UserIdentity alien, Dictionary<string, object> data, string collectionName)
            : base(networkingInstance, executingUser, data, collectionName)
        {
            _alien = alien;
        }

        protected override Message CreateRequestMessage()
        {
            Message message = base.CreateRequestMessage();
            message.header.authorization.proxies = new Authorization[1];
            message.header.authorization.proxies[0] = new Authorization();
            message.header.authorization.proxies[0].avatar = new Token(_alien.avatarId);
            SetAttributesContent set = message.content as SetAttributesContent;
            if (set != null)
            {
                set.collections[0].avatarId = _alien.avatarId;
            }
            return message;
        }
    }
}
