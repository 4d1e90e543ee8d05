using System;
using System.Collections.Generic;
using Zenmetor.AsyncNetworking.GarvaNix.MessageSerialization;

namespace Zenmetor.AsyncNetworking.GarvaNix
{
    /// <summary>
    /// Reads the invitations the executing user has sent, from the SHARED profile's
    /// RequestedFriendsCollection.
    /// </summary>
    public class OutgoingFriendshipInvitationsRequest : Request, IOutgoingFriendshipInvitationsRequest
    {
        private UserIdentity _executingUser;
        private OutgoingFriendshipInvitation[] _invitations;
        
        public OutgoingFriendshipInvitationsRequest(GarvaNixAsyncNetworking networkingInstance, UserIdentity executingUser) : base(networkingInstance)
        {
            _executingUser = executingUser;
        }
        
        #region IOutgoingFriendshipInvitationsRequest IMPLEMENTATION
        
        /// <summary>
        /// Gets the invitations.
        /// </summary>
        /// <value>The invitations.</value>
        public OutgoingFriendshipInvitation[] invitations
        {   
            // Null until a response arrives, and null when no entry parsed; it is never an empty
            // array.
            get { return _invitations; }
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
           
            message.header.authorization.avatar = new Token(_executingUser.avatarId);
            
            GetAttributesContent get = new GetAttributesContent();
            message.content = get;
            
            get.profiles = new List<string>(); 
            get.profiles.Add("SHARED");
            
            get.collections = new List<string>();
            get.collections.Add("RequestedFriendsCollection");
            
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
           
            // Reset so that a failed or empty response does not leave the previous list behind.
            _invitations = null;
            
            // Get collection target.
            if (content.collections != null && content.collections.Count > 0)
            {  
                // Check for attribute with pertinent data.
                if (content.collections[0].attributes != null && content.collections[0].attributes.Count > 0)
                {  
                    List<OutgoingFriendshipInvitation> invitations = new List<OutgoingFriendshipInvitation>();
                    
                    // Check data.
                    foreach (Collection.Attribute attribute in content.collections[0].attributes)
                    {
                        // Check for valid attribute data.
                        if (attribute.name != null && attribute.values != null && attribute.values.Count == 3 && 
                            attribute.values[0] != null && attribute.values[0].property != null && 
                            attribute.values[1] != null && attribute.values[1].property != null && 
                            attribute.values[2] != null && attribute.values[2].property != null)
                        {  
                            // Entries need exactly three non-null values: two integers for the
                            // identity, then the invitation payload text. Any exception, from
                            // parsing or from building the message data, drops only that entry.
                            try
                            {
                                // See if we can convert the string to an integer.
                                OutgoingFriendshipInvitation fsi = new OutgoingFriendshipInvitation();
                                fsi.alien = new UserIdentity(attribute.name, int.Parse(attribute.values[0].property), int.Parse( attribute.values[1].property));
                                fsi.data  = new FriendshipInvitationMessageData(attribute.values[2].property);
                                invitations.Add(fsi);
                            }
                            catch (Exception)
                            {
                                // Just ignore it for now, let other valid entries update and return status.
                            }
                        } 
                    }
                    
                    // If we have at least one valid key.
                    if (invitations.Count > 0)
                    {  
                        // Store the data.
                        _invitations = new OutgoingFriendshipInvitation[invitations.Count];
                        invitations.CopyTo(_invitations, 0);
                    }
                }
            }
            
            // Always false, and the status is left untouched whether or not invitations were
            // found.
            return false;
        }
        #endregion  
    }
}
