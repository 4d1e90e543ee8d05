/*
 * Loads the Configuration asset from Resources on first access and caches it for later calls.
 */
using UnityEngine;

public class Configuration : ScriptableObject
{
	public bool IS_DEVELOPMENT_BUILD = true;
	static Configuration s_instance = null;
	public static Configuration Instance {
		get 
		{
			if( s_instance == null )
			{
				s_instance = Resources.Load( "Configuration" ) as Configuration;
			}
			return s_instance;
		}
	}
}
