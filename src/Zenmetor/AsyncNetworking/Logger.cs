/*
 * Logger singleton whose constructor sets the logger name to AsyncNetworking and the level to 10.
 */
namespace Zenmetor.AsyncNetworking
{
	public class Logger : LoggerSingleton<Logger>
	{
		public Logger()
		{
			LoggerSingleton<Logger>.SetLoggerName( "AsyncNetworking");
			LoggerSingleton<Logger>.SetLevel( 10);
		}
	}
}
