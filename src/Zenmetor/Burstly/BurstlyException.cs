/*
 * Exception type for Burstly errors, with the standard constructors, including the serialization
 * constructor that goes with [Serializable].
 */
using System;
using System.Runtime.Serialization;

namespace Zenmetor.Burstly
{
	[Serializable]
	public class BurstlyException : Exception
	{
		public BurstlyException()
			: base()
		{
		}

		public BurstlyException(string message)
			: base(message)
		{
		}

		public BurstlyException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		protected BurstlyException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
