/*
 * Message data that carries its payload as a string-keyed dictionary of objects.
 */
using System.Collections.Generic;

namespace Zenmetor.AsyncNetworking
{
	public class DictionaryMessageData : IMessageData
	{
		public Dictionary<string,object> dictionary{ get; set; }
	}

	
}
