/*
 * Saves a dictionary as attributes of one named collection in the "SHARED" profile, in two steps.
 * The first step sends a get request to read the collection's current mutation value. The second
 * step sends a set request that carries that mutation. The current state chooses both the URL
 * suffix and the message content. OnResponse moves from the read step to the write step, and it
 * marks the request successful only after the write.
 */
using System;
using System.Collections.Generic;
using Zenmetor.AsyncNetworking.GarvaNix.MessageSerialization;

namespace Zenmetor.AsyncNetworking.GarvaNix
{
    public class WriteSaveDataRequest : Request, IWriteSaveDataRequest
    {
        private UserIdentity _executingUser;
        private Dictionary<string, Object> _data;
        /// <summary>
        /// Default mutation sent when the read step finds none.
        /// </summary>
        private string _mutation = "b1de3cd8-97d3-410c-92e3-3fdec1a62237";
        private string _collectionName;
        /// <summary>
        /// Starts at ReadMutationState, the enum's first member.
        /// </summary>
        private State _currentState;

        public WriteSaveDataRequest(GarvaNixAsyncNetworking networkingInstance, UserIdentity executingUser, Dictionary<string, Object> data, string collectionName) : base(networkingInstance)
        {
            _executingUser = executingUser;
            _data = data;
            _collectionName = collectionName;
        }
        protected override int messageProtocolVersion
        {
            get { return 1; }
        }

        protected override string serverUrlSuffix
        {
            get
            {
                // The path depends on the state, so it changes when OnResponse advances the step.
                switch (_currentState)
                {
                    case State.ReadMutationState:
                        return "/rest/v2/attribute/v1/get";
                    case State.WriteSaveDataState:
                        return "/rest/v2/attribute/v1/set";
                }
                return "error";
            }
        }

        protected override Message CreateRequestMessage()
        {
            var message = base.CreateRequestMessage();
            // Both steps are authorized with the executing user's avatar token.
            message.header.authorization.avatar = new Token(_executingUser.avatarId);
            switch (_currentState)
            {
                case State.ReadMutationState:
                    message.content = new GetAttributesContent();
                    var getAttributesContent = (GetAttributesContent) message.content;
                    // The read asks, pruned, for just this collection within the SHARED profile.
                    getAttributesContent.pruned = true;
                    getAttributesContent.profiles = new List<string>();
                    getAttributesContent.profiles.Add("SHARED");
                    getAttributesContent.collections = new List<string>();
                    getAttributesContent.collections.Add(_collectionName);
                    break;


                case State.WriteSaveDataState:
                    message.content = new SetAttributesContent();
                    var setAttributesContent = (SetAttributesContent) message.content;
                    setAttributesContent.profile = "SHARED";
                    setAttributesContent.collections = new List<Collection>();
                    var collection = new Collection();
                    collection.name = _collectionName;
                    collection.mutation = _mutation;
                    collection.revision = "1.0.0";
                    collection.avatarId = _executingUser.avatarId;
                    collection.attributes = new List<Collection.Attribute>();
                    // Each dictionary entry becomes one attribute named by its key.
                    foreach (var key in _data.Keys)
                    {
                        Collection.Attribute attribute = new Collection.Attribute();
                        attribute.name = key;
                        //hack to handle when we deserialize a GarvaNix response back into a dictionary
                        if (_data[key] is List<Collection.Attribute.Value>)
                        {
                            attribute.type = Collection.Attribute.GetTypeString("string");
                            attribute.values = (List<Collection.Attribute.Value>) _data[key];
                        }
                        else
                        {
                            // Any other value becomes a single value at ordinal 0 holding its
                            // ToString(); for example 5 is sent as "5", with the type derived from
                            // the value.
                            attribute.type = Collection.Attribute.GetTypeString(_data[key]);
                            attribute.values = new List<Collection.Attribute.Value>();
                            Collection.Attribute.Value value = new Collection.Attribute.Value();
                            value.ordinal = 0;
                            value.property = _data[key].ToString();
                            attribute.values.Add(value);
                        }
                        collection.attributes.Add(attribute);
                    }
                    setAttributesContent.collections.Add(collection);
                    break;
            }
            return message;
        }

        protected override bool OnResponse(Response response)
        {
            switch (_currentState)
            {
                case State.ReadMutationState:
                    //set before executing get-attributes to 'reset'
                    _mutation = "b1de3cd8-97d3-410c-92e3-3fdec1a62237";
                    var content = response.message.content;

                    // Only the first returned collection's mutation is used, and only if it is
                    // present.
                    if (content.collections != null && content.collections.Count > 0 &&
                        content.collections[0].mutation != null)
                    {
                        _mutation = content.collections[0].mutation;
                    }
                    // The next message built and the next URL chosen become the set request.
                    _currentState = State.WriteSaveDataState;
                    return true;

                case State.WriteSaveDataState:
                    // Success is set only here, after the write step answers.
                    status = RequestStatus.Success;
                    return false;
            }
            return false;
        }
        enum State
        {
            ReadMutationState, //ReadMutationState is performing a GetAttribute to determine the most up to date mutation value

            WriteSaveDataState //WriteSaveDataState is performing the save operation
        }
    }
}
