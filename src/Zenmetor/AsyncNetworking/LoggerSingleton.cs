namespace Zenmetor.AsyncNetworking
{
	/// <summary>
	/// Keeps the name and level of the logger T; each T has its own.
	/// </summary>
	public class LoggerSingleton<T>
	{
		private static string _loggerName;
		private static int _level;

		public static void SetLoggerName(string name)
		{
			_loggerName = name;
		}

		public static void SetLevel(int level)
		{
			_level = level;
		}
	}
}
