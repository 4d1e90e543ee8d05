/*
 * Gives this wrapper's fixed version and the SDK version reported by BurstlyAPI, which is parsed
 * into a Version on every read.
 */
using System;
using Zenmetor.Burstly.Internal.API;

namespace Zenmetor.Burstly
{
	public static class BurstlyMeta
	{
		public static Version Version
		{
			get { return new Version("1.0.0.3"); }
		}

		public static Version SDKVersion
		{
			get
			{
				var sdkVersion = BurstlyAPI.Instance.GetSDKVersion();
				return new Version(sdkVersion);
			}
		}
	}
}
