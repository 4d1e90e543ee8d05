/*
 * Holds build-wide constants such as the version, power-up blink timings, file names, leaderboard
 * IDs and LOD bounds. It also works out the DLC content server address for the running build and
 * starts the DLC manager once. The two server URL properties choose a sub-path by build type first
 * and by package name second, so a "tstore" build gets "/tstore" even when its package would
 * select "/apac". InitDlcIfNeeded joins the version parts and the development flag into the config
 * path, base URL and version string that it passes to DLC_Manager.Init.
 */
using System;
using Zenmetor.Plugins.ASocial;



internal abstract class Const
{
	/// <summary>
	/// The three version parts are joined with dots, giving "3.0.3", both inside the config path
	/// and as the version string handed to the DLC manager.
	/// </summary>
	public const int VERSION_MAJOR			= 3;
	public const int VERSION_MINOR			= 0; 
	public const int VERSION_MICRO			= 3;

    public const float POWERUP_BLINKING_VISIBLE_TIME = 0.2f;
    public const float POWERUP_BLINKING_INVISIBLE_TIME = 0.1f;
    public const float POWERUP_MIN_TIME_TO_BLINKING = 2f;

    public const float ARCADE_WAVE_NUMBER_TEXT_DURATION = 2.0f;
	
	// --------------------------------------------------
	// save file
    public const string SAVE_FILENAME = "modwarsniper_save.dat";
    public const string LOG_FILENAME = "log.txt";


    // --------------------------------------------------
    // server side

    public const string SERVER_CONTENT_FILENAME = "server_content.xml";

    private const string _DLC_SERVER_URL_DEVELOPMENT = "http://content-stage.example";
    /// <summary>
    /// Evaluated on every read, calling the Java-side property lookups each time; the build-type
    /// test runs before the package test, so it takes precedence.
    /// </summary>
    public static string DLC_SERVER_URL_DEVELOPMENT { get {
        if (AJavaTools.Properties.GetBuildType() == "tstore")
        {
            return _DLC_SERVER_URL_DEVELOPMENT + "/tstore";
        }

        if (AJavaTools.GameInfo.GetPackageName() == "com.zenmetor.modwarsniper_apac")
        {
            return _DLC_SERVER_URL_DEVELOPMENT + "/apac";
        }

        return _DLC_SERVER_URL_DEVELOPMENT;
    } }

    private const string _DLC_SERVER_URL_PRODUCTION = "http://content-live.example";
    /// <summary>
    /// Same suffix selection as the development property, applied to the production base.
    /// </summary>
    public static string DLC_SERVER_URL_PRODUCTION { get {
        if (AJavaTools.Properties.GetBuildType() == "tstore")
        {
            return _DLC_SERVER_URL_PRODUCTION + "/tstore";
        }

        if (AJavaTools.GameInfo.GetPackageName() == "com.zenmetor.modwarsniper_apac")
        {
            return _DLC_SERVER_URL_PRODUCTION + "/apac";
        }

        return _DLC_SERVER_URL_PRODUCTION;
    } }

    public const float DLC_UPDATE_TIME_LIMIT_SECONDS = 20;

	// --------------------------------------------------
	// openfeint
	public const string OpenFeint_Name = "Frontline Commando";
	public const string OpenFeint_Key = "YOUR_OPENFEINT_KEY";
	public const string OpenFeint_Secret = "YOUR_OPENFEINT_SECRET";
	public const string OpenFeint_Id = "YOUR_OPENFEINT_APP_ID";


	// --------------------------------------------------
	// openfeint
	public const string LEADERBOARD_MISSIONS = "1007617";
	public const string LEADERBOARD_LEVEL = "1007627";
	public const string LEADERBOARD_TOTAL_KILLS = "1007637";
	public const string LEADERBOARD_HEADSHOTS = "1007647";
	public const string LEADERBOARD_MULTIKILLS = "1007657";

	
	// --------------------------------------------------
	// ads
	public const string AD_MARVEL_SITE_ID_INTERSTITIAL = "YOUR_AD_SITE_ID";
	public const string AD_MARVEL_PARTHER_ID = "YOUR_AD_PARTNER_ID";
	
	
	// --------------------------------------------------
	// iap
	public const string MODWARSNIPER_HC_10 = "com.zenmetor.modwarsniper.HC_10";

	public const int MAX_LOD = 300;
	public const int MIN_LOD = 200;

	/// <summary>
	/// Does nothing once DLC_Manager reports itself initialized, so calling it again from several
	/// scenes does not re-run Init.
	/// </summary>
	public static void InitDlcIfNeeded()
	{
		if(!DLC_Manager.instance.IsInitialized)
		{
            string assetPath;
            // Build type "amazon" selects the "_amazon" config folders; every other build type,
            // "tstore" included, uses the plain android folders under its already-suffixed base.
            if (AJavaTools.Properties.GetBuildType().Equals("amazon"))
            {
                // Example for a development amazon build: development base +
                // "/configs_v2/3.0.3/stage_android_amazon/server_content.xml"; a production build
                // uses the "live_" folder on the production base instead.
                assetPath = Configuration.Instance.IS_DEVELOPMENT_BUILD ? DLC_SERVER_URL_DEVELOPMENT + "/configs_v2/" + Const.VERSION_MAJOR + "." + Const.VERSION_MINOR + "." + Const.VERSION_MICRO + "/stage_android_amazon/server_content.xml" : DLC_SERVER_URL_PRODUCTION + "/configs_v2/" + Const.VERSION_MAJOR + "." + Const.VERSION_MINOR + "." + Const.VERSION_MICRO + "/live_android_amazon/server_content.xml";
            }
            else
            {
                assetPath = Configuration.Instance.IS_DEVELOPMENT_BUILD ? DLC_SERVER_URL_DEVELOPMENT + "/configs_v2/" + Const.VERSION_MAJOR + "." + Const.VERSION_MINOR + "." + Const.VERSION_MICRO + "/stage_android/server_content.xml" : DLC_SERVER_URL_PRODUCTION + "/configs_v2/" + Const.VERSION_MAJOR + "." + Const.VERSION_MINOR + "." + Const.VERSION_MICRO + "/live_android/server_content.xml";
            }

			// The bare base URL, carrying any tstore or apac suffix, goes to Init separately from
			// the full config path.
			string url = Configuration.Instance.IS_DEVELOPMENT_BUILD ? 
				DLC_SERVER_URL_DEVELOPMENT :
				DLC_SERVER_URL_PRODUCTION;

			string version = Const.VERSION_MAJOR + "." + Const.VERSION_MINOR + "." + Const.VERSION_MICRO;

			DLC_Manager.instance.Init(assetPath, url, version);
		}
	}
}
