using System;
using System.Collections.Generic;
using Zenmetor.AsyncNetworking.GarvaNix.MessageSerialization;

namespace Zenmetor.AsyncNetworking.GarvaNix
{
    /// <summary>
    /// Reads the executing user's own keys from the SHARED profile's SaveCollection.
    /// </summary>
    public class ReadSaveDataRequest : Request, IReadSaveDataRequest
    {
        private UserIdentity _executingUser;
        private Dictionary<string, object> _data;
        private string[] _keys;
        
        
        /// <summary>
        /// The keys array is not copied, and a response sorts it in place, so the caller sees its
        /// own array reordered.
        /// </summary>
        public ReadSaveDataRequest(GarvaNixAsyncNetworking networkingInstance, UserIdentity executingUser, string[] keys) : base(networkingInstance)
        {
            _executingUser = executingUser;
            _keys = keys;
        }

        #region IReadSaveDataRequest IMPLEMENTATION
        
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
            // A response without a message or content throws here before any failure is recorded.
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
                    // Rebuilt for every response, so results never merge with an earlier read.
                    _data = new Dictionary<string, object>();
                    
                    // Check data.
                    foreach(Collection.Attribute attribute in content.collections[0].attributes)
                    {
                        // Check for valid attribute data.
                        if (attribute.name == null || attribute.values == null || attribute.values.Count < 1 || attribute.values[0] == null || attribute.values[0].property == null)
                        {
                            // Indicate data is invalid.
                            success = false;
                            // A single invalid attribute nulls the whole result, even when earlier
                            // attributes were valid.
                            _data = null;
                            break;
                        }
                        else
                        {   
                            // The binary search is only correct because _keys was sorted with the
                            // same ordinal-insensitive default comparer just above. Names the
                            // caller did not request are ignored.
                            int keyIndex = Array.BinarySearch(_keys, attribute.name);
                            if (keyIndex >= 0)
                            {
                                // Each value is the first value's property string; any further
                                // values are ignored. A duplicate attribute name throws
                                // ArgumentException from Add.
                                _data.Add(_keys[keyIndex], attribute.values[0].property);
                            }
                  
                        }                        
                    }
                    
                    // Check if we were successful.
                    if (success)
                    {
                        // Success is set even if none of the requested keys was present, which
                        // leaves an empty dictionary.
                        status = RequestStatus.Success;
                    }
                    else
                    {   
                        // Invalid attribute received.
                        FailedWithError(GENERAL_FAILURE_CODE_STRING, "Invalid attribute received");
                    }
                }
                else
                {
                    // Attributes list is empty.
                    FailedWithError(GENERAL_FAILURE_CODE_STRING, "Save data attributes list is empty");
                }
            }
            else
            {
                // Invalid data received.
                FailedWithError(GENERAL_FAILURE_CODE_STRING, "Invalid save data content received from garvaNix");
            }
            
            // Always false; callers read the result from status and data.
            return false;
        }
        
        #endregion
    }
}
