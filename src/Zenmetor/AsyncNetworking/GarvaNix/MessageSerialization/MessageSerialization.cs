/*
 * Plain data classes whose public get/set properties describe the messages exchanged with the
 * server. An outgoing Message carries a Header (Authorization, Device, Client), a Timestamp and an
 * untyped content object, such as a GetAttributesContent. A reply is wrapped in a Response, whose
 * ResponseMessage holds a typed ResponseContent. The request classes read collections, attributes
 * and values from that content. Nested classes cover collections with their attributes and values,
 * tokens and millisecond times.
 */
using System;
using System.Collections.Generic;
using LitJson;

//Zenmetor.AsyncNetworking.GarvaNix.MessageSerialization.AckNotificationsContent
namespace Zenmetor.AsyncNetworking.GarvaNix.MessageSerialization 
{
    /// <summary>
    /// Content that lists notification ids for one recipient.
    /// </summary>
    public class AckNotificationsContent {
        public  AckNotificationsContent() 
        {
        }

		// Content notificationIds
		public long[] notificationIds { get; set; }
		
		// Content recipientId
		public long recipientId { get; set; }
    }
}


//Zenmetor.AsyncNetworking.GarvaNix.MessageSerialization.AddScoresContent
namespace Zenmetor.AsyncNetworking.GarvaNix.MessageSerialization 
{
    /// <summary>
    /// Has no members, so any instance carries no data.
    /// </summary>
    public class AddScoresContent {
        public  AddScoresContent() 
        {
        }
    }
}


//Zenmetor.AsyncNetworking.GarvaNix.MessageSerialization.Authorization
namespace Zenmetor.AsyncNetworking.GarvaNix.MessageSerialization 
{
    /// <summary>
    /// Identifies who a message acts as. ReadAlienSaveDataRequest puts the caller's avatar in
    /// avatar and adds one nested Authorization to proxies, holding the other user's avatar.
    /// proxies is an array of this same type, so the nesting can go deeper.
    /// </summary>
    public class Authorization {
        public  Authorization() 
        {
        }

		// Authorization credential
		public Credential credential { get; set; }
		
		// Authorization avatar
		public Token avatar { get; set; }
		
		// Authorization user
		public Token user { get; set; }
		
		// Authorization proxies
		public Authorization[] proxies { get; set; }
    }
}


//Zenmetor.AsyncNetworking.GarvaNix.MessageSerialization.Client
namespace Zenmetor.AsyncNetworking.GarvaNix.MessageSerialization 
{
    /// <summary>
    /// Identifies the installed app. GarvaNixAsyncNetworking builds one with its three-argument
    /// constructor and keeps it for its lifetime.
    /// </summary>
    public class Client {
        public  Client(string sku, InstallId installId, string version) 
        {
			this.sku = sku;
			this.installId = installId;
			this.version = version;
        }

        /// <summary>
        /// Leaves sku, installId and version null.
        /// </summary>
        public  Client() 
        {
        }

		// Get or set Client sku
		public string sku { get; set; }	
		
		// Client installId
		public InstallId installId { get; set; }
		
		// Get or set Client version
		public string version { get; set; }
    }
}


//Zenmetor.AsyncNetworking.GarvaNix.MessageSerialization.Collection
namespace Zenmetor.AsyncNetworking.GarvaNix.MessageSerialization 
{
    /// <summary>
    /// A named set of attributes. It appears both in replies (ResponseContent.collections) and in
    /// writes (SetAttributesContent.collections). The shown read requests inspect only
    /// collections[0].
    /// </summary>
    public class Collection {
        public  Collection() 
        {
        }

		// Content/Collection attributes
		public List<Attribute> attributes { get; set; }
		
		// Collection avatarId
		public int avatarId { get; set; }
		
		// Collection mutation
		public string mutation { get; set; }
		
		// Get or set Collection name
		public string  name { get; set; }	
		
		// Collection partition
		public string partition { get; set; }
		
		// Collection revision
		public string revision { get; set; }

		/// <summary>
		/// One named entry in a collection, with its data in values as strings. The save-data reads
		/// take values[0].property as the value for the key in name. The friends read needs exactly
		/// two values, both parsed as ints. The outgoing-invitations read needs exactly three: two
		/// parsed as ints and the third passed to FriendshipInvitationMessageData.
		/// </summary>
		public class Attribute {
	        /// <summary>
	        /// Type labels that GetTypeString chooses from.
	        /// </summary>
	        private static string TYPE_UNKNOWN = "UNKNOWN";
	        private static string TYPE_STRING = "STRING";
	        private static string TYPE_UINT8 = "UINT8";
	        private static string TYPE_UINT16 = "UINT16";
	        private static string TYPE_UINT32 = "UINT32";
	        private static string TYPE_UINT64 = "UINT64";
	        private static string TYPE_INT8 = "INT8";
	        private static string TYPE_INT16 = "INT16";
	        private static string TYPE_INT32 = "INT32";
	        private static string TYPE_INT64 = "INT64";
	        private static string TYPE_BASE64 = "BASE64";
	        public  Attribute() 
	        {
	        }

			// Attribute values
			public List<Value> values { get; set; }
			
			// Attribute expiration
        	public Timestamp expiration { get; set; }
			
			// Attribute id
			public int id { get; set; }
			
			// Get or set Attribute name
			public string name { get; set; }	
			
			// Get or set Attribute type
			public string type { get; set; }
			
            /// <summary>
            /// Maps a value's runtime type to a label by comparing it against Type.GetType for each
            /// system type name in turn; the first match wins. For example, a boxed 5 gives
            /// "INT32", 5L gives "INT64", and 5.0 (a double) or a byte falls through to "UNKNOWN".
            /// A null argument throws NullReferenceException at p.GetType().
            /// </summary>
            public static string GetTypeString(object p)
            {
                Type t = p.GetType();
                if (t == Type.GetType("System.String"))
                {
                    return TYPE_STRING;
                }
                else if (t == Type.GetType("System.UInt16"))
                {
                    return TYPE_UINT16;
                }
                else if (t == Type.GetType("System.UInt32"))
                {
                    return TYPE_UINT32;
                }
                else if (t == Type.GetType("System.UInt64"))
                {
                    return TYPE_UINT64;
                }
                else if (t == Type.GetType("System.Int16"))
                {
                    return TYPE_INT16;
                }
                else if (t == Type.GetType("System.Int32"))
                {
                    return TYPE_INT32;
                }
                else if (t == Type.GetType("System.Int64"))
                {
                    return TYPE_INT64;
                }
                else
                {
                    return TYPE_UNKNOWN;
                }
            }
			
	        /// <summary>
	        /// One entry of an attribute's data. property always holds text, so numeric data must
	        /// be parsed by the reader, as the friends and invitations requests do with int.Parse.
	        /// </summary>
	        public class Value {
	            public  Value() 
	            {
	            }

				// Get or set Value ordinal
				public int  ordinal { get; set; }	
				
				// Get or set Value property
				public string  property { get; set; }	
	        }

		}

    }
}
//Zenmetor.AsyncNetworking.GarvaNix.MessageSerialization.Credential
namespace Zenmetor.AsyncNetworking.GarvaNix.MessageSerialization 
{
    /// <summary>
    /// Login credential details. user nests a ResponseUser, so the same type can describe a
    /// credential inside a reply.
    /// </summary>
    public class Credential {
        public  Credential() 
        {
        }

		// Get or set Credential authority
		public string  authority { get; set; }	
		
		// Credential externalId
		public string externalId { get; set; }
		
		// Get or set Credential handle
		public string handle { get; set; }	
		
		// Credential user
		public ResponseUser user { get; set; }
	}
}


//Zenmetor.AsyncNetworking.GarvaNix.MessageSerialization.Device
namespace Zenmetor.AsyncNetworking.GarvaNix.MessageSerialization 
{
    /// <summary>
    /// Locale and platform of the device. It has only the three-argument constructor, which
    /// GarvaNixAsyncNetworking calls once with its own arguments.
    /// </summary>
    public class Device {
        public  Device(string country, string language, string platform) 
        {
			this.country = country;
			this.language = language;
			this.platform = platform;
        }

		// Get or set Device country
		public string  country { get; set; }	
		
		// Get or set Device language
		public string  language { get; set; }	
		
		// Get or set Device platform
		public string  platform { get; set; }	
    }
}


//Zenmetor.AsyncNetworking.GarvaNix.MessageSerialization.GetAttributesContent
namespace Zenmetor.AsyncNetworking.GarvaNix.MessageSerialization 
{
    /// <summary>
    /// Read request content that names the profiles and collections to fetch. The shown requests
    /// send profile "SHARED" and one collection name each. pruned stays false unless set.
    /// </summary>
    public class GetAttributesContent {
        public  GetAttributesContent() 
        {
        }

		// Get or set GetAttributesContent pruned
		public bool pruned { get; set; }

		// GetAttributesContent profiles
		public List<string> profiles { get; set; }
		
		// GetAttributesContent collections
		public List<string> collections { get; set; }
    }
}


//Zenmetor.AsyncNetworking.GarvaNix.MessageSerialization.Header
namespace Zenmetor.AsyncNetworking.GarvaNix.MessageSerialization 
{
    /// <summary>
    /// Groups authorization, device and client for an outgoing Message. The shown requests set
    /// authorization.avatar on a header they get from base.CreateRequestMessage.
    /// </summary>
    public class Header {
        public  Header() 
        {
        }

		// Get or set Header auth
		public Authorization authorization { get; set; }
		
		// Header device
		public Device device { get; set; }

		// Get or set Header client
        public Client client { get; set; }
    }
}


//Zenmetor.AsyncNetworking.GarvaNix.MessageSerialization.InstallId
namespace Zenmetor.AsyncNetworking.GarvaNix.MessageSerialization 
{
    /// <summary>
    /// Type and value of the install identifier. Both constructors leave the other field choices to
    /// the caller; the parameterless one leaves both fields null.
    /// </summary>
    public class InstallId {
        public  InstallId(string type, string value) 
        {
			this.type = type;
			this.value = value;
        }

        public InstallId() 
        {
        }

		// Get or set InstallId type
		public string  type { get; set; }	
		
		// Get or set InstallId value
		public string  value { get; set; }	
    }
}


//Zenmetor.AsyncNetworking.GarvaNix.MessageSerialization.Message
namespace Zenmetor.AsyncNetworking.GarvaNix.MessageSerialization 
{
    /// <summary>
    /// Outgoing envelope. content is typed object so that any content class can be attached.
    /// </summary>
    public class Message {
        public Message() {
            header = null;
            version = 0;
            sequence = 0;
            conversation = null;
            // The timestamp is taken when the Message is constructed, not when it is sent, so a
            // message built early carries the earlier time.
            timestamp = new Timestamp();
            content = null;
        }

		// Get or set Message header
		public Header header { get; set; }
		
		// Message/ResponseMessage version
		public int version { get; set; }
		
		// Message/ResponseMessage sequence
		public int sequence { get; set; }
		
		// Message/ResponseMessage conversation
		public string conversation { get; set; }
		
		// Message/ResponseMessage timestamp
		public Timestamp timestamp { get; set; }
		
		// Message/ResponseMessage message
		public object content { get; set; }
    }
}


//Zenmetor.AsyncNetworking.GarvaNix.MessageSerialization.Milliseconds
namespace Zenmetor.AsyncNetworking.GarvaNix.MessageSerialization 
{

    /// <summary>
    /// Wraps a count of milliseconds; Timestamp fills it with milliseconds since the Unix epoch.
    /// </summary>
    public class Milliseconds {
        public  Milliseconds(long time) 
        {
			this.time = time;
        }

        public Milliseconds()
        {
        }

		// Get or set Milliseconds time
		public long   time { get; set; }
	}
}
//Zenmetor.AsyncNetworking.GarvaNix.MessageSerialization.Notification
namespace Zenmetor.AsyncNetworking.GarvaNix.MessageSerialization 
{

    /// <summary>
    /// One notification to post; PostNotificationContent sends an array of these.
    /// </summary>
    public class Notification
    {
        public Notification()
        {
        }

        // Get or set the transaction id
        public string transactionId { get; set; }

        public string notificationType { get; set; }

        public string targetingType { get; set; }

        public string channelType { get; set; }

        public long channelId { get; set; }

        public string recipientType { get; set; }

        public long[] recipientIds { get; set; }

        public string classification { get; set; }

        public long senderId { get; set; }

        public string body { get; set; }

        public int ttlSeconds { get; set; }

        public string origin { get; set; }
    }
}
namespace Zenmetor.AsyncNetworking.GarvaNix
{
    /// <summary>
    /// Declared in the GarvaNix namespace rather than MessageSerialization, although it sits in
    /// this file. It holds a dictionary and a text string.
    /// </summary>
    public class NotificationMessageData
    {
        public NotificationMessageData()
        {
        }

        public Dictionary<string, object> dictionary { get; set; }

        public string text { get; set; }
    }
}



//Zenmetor.AsyncNetworking.GarvaNix.MessageSerialization.PollNotificationsContent
namespace Zenmetor.AsyncNetworking.GarvaNix.MessageSerialization 
{
    /// <summary>
    /// Content asking for the notifications of one channel and recipient; both are given as a type
    /// string plus a numeric id.
    /// </summary>
    public class PollNotificationsContent {
        public  PollNotificationsContent() 
        {
        }

		// Content channelType
		public string channelType { get; set; }
		
		// Content channelId
		public long channelId { get; set; }
		
		// Content recipientType
		public string recipientType { get; set; }
		
		// Content recipientId
		public long recipientId { get; set; }
    }
}


//Zenmetor.AsyncNetworking.GarvaNix.MessageSerialization.PostNotificationContent
namespace Zenmetor.AsyncNetworking.GarvaNix.MessageSerialization 
{
    /// <summary>
    /// Wraps an array of notifications so that several can go in one message.
    /// </summary>
    public class PostNotificationContent {
        public  PostNotificationContent() 
        {
        }

		// PostNotificationContent notifications
		public Notification[] notifications { get; set; }
    }
}
//Zenmetor.AsyncNetworking.GarvaNix.MessageSerialization.Response
namespace Zenmetor.AsyncNetworking.GarvaNix.MessageSerialization 
{
    /// <summary>
    /// A reply as handed to the requests' OnResponse. The request classes read message.content
    /// without checking it for null first.
    /// </summary>
    public class Response {
        public  Response(ResponseMessage message, int statusCode, string location) 
        {
            this.message = message;
			this.statusCode = statusCode;
			this.location = location;
        } 

		// Response message
		public ResponseMessage message { get; set; }
		
		// Response statusCode
		public int statusCode { get; set; }
		
		// Response location
		public string location { get; set; }
	}
}


//Zenmetor.AsyncNetworking.GarvaNix.MessageSerialization.ResponseContent
namespace Zenmetor.AsyncNetworking.GarvaNix.MessageSerialization 
{
    /// <summary>
    /// One class that covers the fields of every kind of reply; each reply fills only the fields it
    /// uses. success, avatarId and userId are nullable, so a missing field reads as null rather
    /// than as false or 0.
    /// </summary>
    public class ResponseContent {
        public  ResponseContent() 
        {
        }

		// Content/ResponseContent collections
		public List<Collection> collections { get; set; }
		
		// Response/ResponseContent category
		public string category { get; set; }

		// ResponseContent success
        public bool? success { get; set; }
		
		// Response/ResponseContent installId
		public InstallId installId { get; set; }
		
		// Response/ResponseContent playerFreshness
		public string playerFreshness { get; set; }

		// Response/ResponseContent sessionFreshness
        public string sessionFreshness { get; set; }
		
		// Response/ResponseContent error
		public string error { get; set; }

		// Response/ResponseContent details
		public string details { get; set; }
		
		// Response/ResponseContent avatarId
		public int? avatarId { get; set; }
		
		// Response/ResponseContent userId
		public int? userId { get; set; }
		
		// Response/ResponseContent credentials
		public List<Credential> credentials { get; set; }
		
		// ResponseContent users
		public List<ResponseUser> users { get; set; }

		// Response/ResponseContent profile
		public string profile { get; set; }

        // Response/ResponseContent notifications
        public ResponseNotification[] notifications { get; set; }
    }
}


//Zenmetor.AsyncNetworking.GarvaNix.MessageSerialization.ResponseMessage
namespace Zenmetor.AsyncNetworking.GarvaNix.MessageSerialization 
{
    /// <summary>
    /// Reply envelope, matching Message except that it has no header and content is typed as
    /// ResponseContent instead of object.
    /// </summary>
    public class ResponseMessage {
        public  ResponseMessage() 
        {
        }

		// Message/ResponseMessage version
		public int version { get; set; }
		
		// Message/ResponseMessage sequence
		public int sequence { get; set; }
		
		// Message/ResponseMessage conversation
		public string conversation { get; set; }
		
		// Message/ResponseMessage timestamp
		public Timestamp timestamp { get; set; }
		
		// Message/ResponseMessage message
		public ResponseContent content { get; set; }
    }
}
//Zenmetor.AsyncNetworking.GarvaNix.MessageSerialization.ResponseNotification
namespace Zenmetor.AsyncNetworking.GarvaNix.MessageSerialization 
{
    /// <summary>
    /// One received notification: its id plus origin and body strings.
    /// </summary>
    public class ResponseNotification {
        public  ResponseNotification() 
        {
        }

        public long notificationId { get; set; }

        public string origin { get; set; }

        public string body { get; set; }
    }
}
//Zenmetor.AsyncNetworking.GarvaNix.MessageSerialization.ResponseUser
namespace Zenmetor.AsyncNetworking.GarvaNix.MessageSerialization 
{
    /// <summary>
    /// A user as described in a reply. id is nullable, so a reply without it reads as null rather
    /// than 0.
    /// </summary>
    public class ResponseUser {
        public  ResponseUser() 
        {
        }

		// ResponseUser avatars
		public List<Token> avatars { get; set; }
		
		// Get or set ResponseUser handle
		public string handle { get; set; }	

		// ResponseUser id
        public int? id { get; set; } 
		
		// Get or set ResponseUser statistics
		public Statistics statistics { get; set; }
    }
}


//Zenmetor.AsyncNetworking.GarvaNix.MessageSerialization.SetAttributesContent
namespace Zenmetor.AsyncNetworking.GarvaNix.MessageSerialization 
{
    /// <summary>
    /// Write request content: one profile name plus the collections, with their attributes, to
    /// store.
    /// </summary>
    public class SetAttributesContent {
        public  SetAttributesContent() 
        {
        }

		// SetAttributesContent profile
		public string profile { get; set; }
		
		// Collection/SetAttributesContent collections
		public List<Collection> collections { get; set; }
    }
}


//Zenmetor.AsyncNetworking.GarvaNix.MessageSerialization.Statistics
namespace Zenmetor.AsyncNetworking.GarvaNix.MessageSerialization 
{
    /// <summary>
    /// Holds lastContact as a Milliseconds value.
    /// </summary>
    public class Statistics {
        public  Statistics() 
        {
        }

		// Get or set Statistics lastContact
		public Milliseconds lastContact { get; set; }
	}
}


//Zenmetor.AsyncNetworking.GarvaNix.MessageSerialization.Timestamp
namespace Zenmetor.AsyncNetworking.GarvaNix.MessageSerialization 
{
    /// <summary>
    /// A point in time as milliseconds since the Unix epoch.
    /// </summary>
    public class Timestamp {
        public  Timestamp() 
        {
            // The parameterless constructor stamps the current time, so every new Timestamp,
            // including the one each Message creates, starts at the time of construction.
            milliseconds = new Milliseconds(CurrentTimeMillis());
        }

        // Get or set Timestamp milliseconds
        public Milliseconds milliseconds { get; set; }
        /// <summary>
        /// The Unix epoch in UTC. It is subtracted from DateTime.UtcNow, so local time zones do not
        /// affect the result.
        /// </summary>
        private static readonly DateTime Jan1st1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// TotalMilliseconds is a double, and the cast to long drops the fraction. For example, 1.5
        /// seconds plus 0.7 ms after the epoch gives 1500.7, which becomes 1500.
        /// </summary>
        public static long CurrentTimeMillis()
        {
            return (long)(DateTime.UtcNow -  Jan1st1970).TotalMilliseconds;
        }
    }
}


//Zenmetor.AsyncNetworking.GarvaNix.MessageSerialization.Token
namespace Zenmetor.AsyncNetworking.GarvaNix.MessageSerialization 
{
    /// <summary>
    /// Wraps an int id. The requests use it for avatar ids in Authorization.avatar and its proxies.
    /// </summary>
    public class Token {
        public  Token(int id) 
        {
			this.id = id;
        }

        public Token()
        {
        }

		// Get or set Token id
		public int id { get; set; } 
    }
	} 
