using System;
using System.Collections.Generic;
using Zenmetor.AsyncNetworking.GarvaNix.MessageSerialization;

namespace Zenmetor.AsyncNetworking.GarvaNix
{
    /// <summary>
    /// Reads keys from another player's SaveCollection by sending that player's avatar as a proxy
    /// in the authorization.
    /// </summary>
    public class ReadAlienSaveDataRequest : Request, IReadAlienSaveDataRequest
    {
        private UserIdentity _executingUser;
        private UserIdentity _alien;
        private Dictionary<string, object> _data;
        private string[] _keys;
        
        
        /// <summary>
        /// The keys array is kept by reference and is sorted in place when a response arrives, so
        /// the caller's array order changes.
        /// </summary>
        public ReadAlienSaveDataRequest(GarvaNixAsyncNetworking networkingInstance, UserIdentity executingUser, UserIdentity alien, string[] keys)
            : base(networkingInstance)
        {
            _executingUser = executingUser;
            _alien = alien;
            _keys = keys;
        }

        #region IReadAlienSaveDataRequest IMPLEMENTATION
        
        /// <summary>
        /// Gets a dictionary of data retrieved from the server for the requested keys.  It is null if invalid data was received.
        /// </summary>
        /// <value>The data.</value>
        public Dictionary<string, object> data
        {    
            get { return _data; }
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
            
            // The authorization proxies are the identities we want to read.
            message.header.authorization.proxies = new Authorization[1];
            message.header.authorization.proxies[0] = new Authorization();
            message.header.authorization.proxies[0].avatar = new Token(_alien.avatarId);
            
            GetAttributesContent get = new GetAttributesContent();
            message.content = get;
            
            get.profiles = new List<string>(); 
            get.profiles.Add("SHARED");
            
            get.collections = new List<string>();
            get.collections.Add("SaveCollection");
            
            return message;
        }

        /// <summary>
        /// Called when [response].
        /// </summary>
        /// <param name="response">The response.</param>
        /// <returns>true if the networking instance should clean up after the request; false, to keep request alive</returns>
        protected override bool OnResponse(Response response)
        {
            // A null message or null content here throws instead of reaching the failure branches
            // below.
            ResponseContent content = response.message.content;
            
            // Get collection target.
            if (content.collections != null && content.collections.Count > 0)
            {  
                // Check for attribute with pertinent data.
                if (content.collections[0].attributes != null && content.collections[0].attributes.Count > 0)
                {  
                    // Assume data is valid until proven otherwise.
                    bool success = true;

                    // Sort keys to speed up binary search later.
                    Array.Sort(_keys);
                    // Always a new dictionary, so only keys present in this response appear.
                    // Requested keys the server did not return are simply absent.
                    _data = new Dictionary<string, object>();
                    
                    // Check data.
                    foreach(Collection.Attribute attribute in content.collections[0].attributes)
                    {
                        // Check for valid attribute data.
                        if (attribute.name == null || attribute.values == null || attribute.values.Count < 1 || attribute.values[0] == null || attribute.values[0].property == null)
                        {
                            // Indicate data is invalid.
                            success = false;
                            // One malformed attribute discards everything gathered so far, so
                            // callers never see partial data.
                            _data = null;
                            break;
                        }
                        else
                        {   
                            // BinarySearch relies on the Sort just above using the same default
                            // string comparer. A null _keys throws here or in the Sort.
                            int keyIndex = Array.BinarySearch(_keys, attribute.name);
                            if (keyIndex >= 0)
                            {
                                // Values are stored as the raw property strings, never converted
                                // to numbers. An attribute name that appears twice makes Add throw
                                // ArgumentException.
                                _data.Add(_keys[keyIndex], attribute.values[0].property);
                            }
                  
                        }                        
                    }
                    
                    // Check if we were successful.
                    if (success)
                    {
                        status = RequestStatus.Success;
                    }
                    else
                    {   
                        // Invalid attribute received.
                        FailedWithError(GENERAL_FAILURE_CODE_STRING, "Invalid alien attribute received");
                    }
                }
                else
                {
                    // Attributes list is empty.
                    FailedWithError(GENERAL_FAILURE_CODE_STRING, "Alien save data attributes list is empty");
                }
            }
            else
            {
                // Invalid data received.
                FailedWithError(GENERAL_FAILURE_CODE_STRING, "Invalid alien save data content received from garvaNix");
            }
            
            // The outcome is reported through status or FailedWithError. The return value is
            // always false.
            return false;
        }
        
        #endregion
    }
}
