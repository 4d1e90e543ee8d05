using System;
using System.Collections.Generic;
using Zenmetor.AsyncNetworking.GarvaNix.MessageSerialization;

namespace Zenmetor.AsyncNetworking.GarvaNix
{
    /// <summary>
    /// Reads the executing user's approved friends from the SHARED profile's
    /// ApprovedFriendsCollection.
    /// </summary>
    public class GetFriendsRequest : Request, IGetFriendsRequest
    {
        private UserIdentity _executingUser;
        private UserIdentity[] _friends;

        
        public GetFriendsRequest(GarvaNixAsyncNetworking networkingInstance, UserIdentity executingUser) : base(networkingInstance)
        {
            _executingUser = executingUser; 
        }

        #region IGetFriendsRequest IMPLEMENTATION
        
        /// <summary>
        /// Gets the friends.
        /// </summary>
        /// <value>The friends.</value>
        public IUserIdentity[] friends
        {    
            // Null before a response arrives and also when the response held no valid entry; it is
            // never an empty array.
            get { return _friends; }
        }
        
        // Rest interface overriden members
        // ********************************
        
        /// <summary>
        /// Gets the protocol version of the message.
        /// </summary>
        /// <value>The message protocol version.</value>
        protected override int messageProtocolVersion
        {
            get { return 1; }
        }
        
        /// <summary>
        /// Gets the server URL specialized to specific request service handler.
        /// </summary>
        /// <value>The server URL.</value>
        protected override string serverUrlSuffix
        {
            get { return "/rest/v2/attribute/v1/get"; }  
        }
        
        /// <summary>
        /// Creates the request message.
        /// </summary>
        /// <returns>The request message.</returns>
        protected override Message CreateRequestMessage()
        {    
            Message message = base.CreateRequestMessage();
           
            // The request is authorized as the executing user's avatar, which the base message
            // header must already hold an authorization for.
            message.header.authorization.avatar = new Token(_executingUser.avatarId);
            
            GetAttributesContent get = new GetAttributesContent();
            message.content = get;
            
            get.profiles = new List<string>(); 
            get.profiles.Add("SHARED");
            
            get.collections = new List<string>();
            get.collections.Add("ApprovedFriendsCollection");
            
            return message;
        }
        
        /// <summary>
        /// Called when [response].
        /// </summary>
        /// <param name="response">The response.</param>
        /// <returns>true if the networking instance should clean up after the request; false, to keep request alive</returns>
        protected override bool OnResponse(Response response)
        {
            ResponseContent content = response.message.content;
           
            // Cleared first, so a response with no usable data leaves null rather than the
            // previous result.
            _friends = null;
            
            // Get collection target.
            if (content.collections != null && content.collections.Count > 0)
            {  
                // Check for attribute with pertinent data.
                if (content.collections[0].attributes != null && content.collections[0].attributes.Count > 0)
                {  
                    List<UserIdentity> userIdentities = new List<UserIdentity>();
                    
                    // Check data.
                    foreach (Collection.Attribute attribute in content.collections[0].attributes)
                    {
                        // Check for valid attribute data.
                        if (attribute.name != null && attribute.values != null && attribute.values.Count == 2 && 
                            attribute.values[0] != null && attribute.values[0].property != null && 
                            attribute.values[1] != null && attribute.values[1].property != null)
                        {  
                            // Only attributes with exactly two non-null values are parsed. An
                            // int.Parse failure (non-numeric or out of int range) drops that one
                            // entry and keeps the rest.
                            try
                            {
                                // See if we can convert the string to an integer.
                                userIdentities.Add(new UserIdentity(attribute.name, int.Parse(attribute.values[0].property), 
                                                                     int.Parse( attribute.values[1].property))); 
                            }
                            catch (Exception)
                            {
                                // Just ignore it for now, let other valid entries update and return status.
                            }
                        } 
                    }
                    
                    // If we have at least one valid key.
                    if (userIdentities.Count > 0)
                    {  
                        // Store the data.
                        _friends = new UserIdentity[userIdentities.Count];
                        userIdentities.CopyTo(_friends, 0);
                    }
                }
            }
            
            // False in every case, including when no friend was parsed; this method never sets a
            // status.
            return false;
        }
        #endregion
    }
}
