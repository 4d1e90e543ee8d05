/*
 * Holds a user identity and a string-keyed data map, both as private properties.
 */
using System.Collections.Generic;

namespace Zenmetor.AsyncNetworking
{
	public class ClientScoreRecord
	{
		private IUserIdentity userIdentity{ get; set; }
		private Dictionary<string,object> data{ get; set; }

	}
}
