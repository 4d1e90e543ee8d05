/*
 * Holds the per-install settings for one server connection and builds every request type. The
 * constructor packs sku, install id and app version into a Client, and country, language and
 * platform into a Device. It also starts a fresh conversation id and a sequence counter at 1. Each
 * factory method passes this instance to the request it builds, so all requests made from one
 * instance can reach the same client, device, authority, server URL, conversation and counter.
 */
using System;
using System.Security.Cryptography;
using System.Collections.Generic;
using Zenmetor.AsyncNetworking.GarvaNix.MessageSerialization;

namespace Zenmetor.AsyncNetworking.GarvaNix
{
    public class GarvaNixAsyncNetworking : IAsyncNetworking
    {
        /// <summary>
        /// Values a caller can pass as the constructor's authority argument; the constructor stores
        /// whatever string it gets without checking it against these.
        /// </summary>
        public const string AUTHORITY_FACEBOOK = "FACEBOOK";
        public const string AUTHORITY_GAME_CENTER = "GAME_CENTER";
        public const string AUTHORITY_TWITTER = "TWITTER";
        public const string AUTHORITY_MYSPACE = "MYSPACE";
        public const string AUTHORITY_OPENFIENT = "OPENFIENT";
        public const string AUTHORITY_GMAIL = "GMAIL";
        public const string AUTHORITY_GOOGLE_PLUS = "GOOGLE_PLUS";

        /// <summary>
        /// Values for the platform argument; like the authority, they are stored in the Device
        /// unchecked.
        /// </summary>
        public const string PLATFORM_ANDROID = "ANDROID";
        public const string PLATFORM_APPLE = "APPLE";

        public const string INSTALL_ID_TYPE_UDID = "UDID";
        public const string INSTALL_ID_TYPE_UUID = "UUID";

        public const string DEFAULT_COUNTRY = "us";

        private Client _client;
        private Device _device;
        private string _authority;
        private string _baseServerUrl;
        /// <summary>
        /// Next number GetSequenceNumber hands out; it starts at 1 and only increases.
        /// </summary>
        private int _sequenceNumber; 
        private string _conversation;

        public GarvaNixAsyncNetworking(string baseServerUrl, string sku, string appVersion, string installIdType, string installIdValue, string country, string language, string platform, string authority)
        {
            _client = new Client(sku, new InstallId(installIdType, installIdValue), appVersion);
            _device = new Device(country, language, platform);
            _authority = authority;                            
            _baseServerUrl = baseServerUrl;
            _sequenceNumber = 1;
            // Guid.NewGuid gives each networking instance its own conversation id, fixed for that
            // instance's lifetime.
            _conversation = Guid.NewGuid().ToString(); 
        }

        #region IAsyncNetworking IMPLEMENTATION

        /// <summary>
        /// This is an explicit interface implementation, so it can be called only through an
        /// IAsyncNetworking reference, unlike the public factories below.
        /// </summary>
        IUserCreationRequest IAsyncNetworking.CreateUserCreationRequest(string uniqueGameNick, string password)
        {
            return new UserCreationRequest(this, uniqueGameNick, password);
        }

        public IUserLoginRequest CreateUserLoginRequest(string uniqueGameNick, string password)
        {
            return new UserLoginRequest(this, uniqueGameNick, password);
        }
        
        public IReadSaveDataRequest CreateReadSaveDataRequest(IUserIdentity executingUser, string[] keys)
        {
            // The cast requires a UserIdentity; any other IUserIdentity implementation throws
            // InvalidCastException here, before a request object exists.
            return new ReadSaveDataRequest(this, (UserIdentity) executingUser, keys);
        }
         
        public IWriteSaveDataRequest CreateWriteSaveDataRequest(IUserIdentity executingUser, Dictionary<string, object> data)
        {
            // Writes target "SaveCollection", the same collection name that ReadSaveDataRequest
            // and ReadAlienSaveDataRequest ask for.
            return new WriteSaveDataRequest(this, (UserIdentity) executingUser, data, "SaveCollection");
        }

        public IReadAlienSaveDataRequest CreateReadAlienSaveDataRequest(IUserIdentity executingUser, IUserIdentity alien, string[] keys)
        { 
            return new ReadAlienSaveDataRequest(this, (UserIdentity) executingUser, (UserIdentity) alien, keys);
        }

        public IWriteAlienSaveDataRequest CreateWriteAlienSaveDataRequest(IUserIdentity executingUser, IUserIdentity alien, Dictionary<string, object> data)
        {
            return new WriteAlienSaveDataRequest(this, (UserIdentity) executingUser, (UserIdentity)alien, data, "SaveCollection");
        }
            
        public ISendMessageRequest CreateSendMessageRequest(IUserIdentity executingUser, ClientMessage message)
        {
            return new SendMessageRequest(this, (UserIdentity) executingUser, message);
        }
        
        public IReceiveMessagesRequest CreateReceiveMessagesRequest(IUserIdentity executingUser)
        {
            return new ReceiveMessagesRequest(this, (UserIdentity) executingUser);
        }
        
        public IDismissMessagesRequest CreateDismissMessagesRequest(IUserIdentity executingUser, IServerMessage[] messages)
        {
            // The array cast succeeds only if the array's runtime type is ServerMessage[] (or an
            // array of a subtype). An array created as IServerMessage[] throws
            // InvalidCastException even when every element is a ServerMessage.
            return new DismissMessagesRequest(this, (UserIdentity) executingUser, (ServerMessage[]) messages);
        }

        public IFindUserByNickRequest CreateFindUserByNickRequest(IUserIdentity executingUser, string uniqueGameNick)
        {
            return new FindUserByNickRequest(this, (UserIdentity)executingUser, uniqueGameNick);
        }
        
        public ISendMessageRequest CreateSendFriendshipInvitationRequest(IUserIdentity executingUser, IUserIdentity alien, string text)
        { 
            return new SendFriendshipInvitationRequest(this, (UserIdentity) executingUser, (UserIdentity) alien, text);
        }
        
        #endregion
        #region PRIVABLE SECTION

        public Client client
        {
            get { return _client; }
        }

        public Device device
        {
            get { return _device; }
        }

        public string authority
        {
            get { return _authority; }
        }

        public string baseServerUrl
        {
            get { return _baseServerUrl; }
        }

        /// <summary>
        /// Returns the same string on every call for this instance.
        /// </summary>
        internal string GetConversation()
        {
            return _conversation;
        }

        internal int GetSequenceNumber()
        {
            // The post-increment returns the current value and then advances it, so the first call
            // yields 1 and the second yields 2.
            return _sequenceNumber++; 
        }
        
        #endregion
    }
}
