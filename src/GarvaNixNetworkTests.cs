/*
 * Runs a repeating network benchmark against a GarvaNix server and reports its timings as Flurry
 * events. The static entry points forward to one wrapper that is created on first use. Reconfig
 * builds the networking client from XML attributes and the app id and version stored by Init, so
 * Init should be called first. Each due Tick moves one request chain forward: create the user (or
 * log in if the user already exists), write a block of save data, then read it back. Profiler
 * times each step, and when the chain ends or fails the timings are logged and the next run is
 * scheduled one interval later.
 */
using System;
using System.Xml;
using System.Globalization;
using System.Collections.Generic;
using Zenmetor.AsyncNetworking;
using Zenmetor.AsyncNetworking.GarvaNix;

public class GarvaNixNetworkTests
{
	/// <summary>
	/// Event names and field keys passed to CFlurry.LogEvent. The read and write event names are
	/// built at runtime and are kept in fields further down.
	/// </summary>
	private const string FLURRY_EVENT_ID_USER_LOGIN = "GSNT_USER_LOGIN";
	private const string FLURRY_EVENT_ID_USER_CREATION = "GSNT_USER_CREATION";
	private const string FLURRY_EVENT_ID_FAILURE = "GSNT_FAILURE";

	private const string FLURRY_EVENT_FIELD_TAG = "tag";
	private const string FLURRY_EVENT_FIELD_NETWORK = "network";
	private const string FLURRY_EVENT_FIELD_TIME_TAKEN = "time taken";
	private const string FLURRY_EVENT_FIELD_DATA_SIZE = "data size";
	private const string FLURRY_EVENT_FIELD_FAILURE_CODE = "failure code";
	private const string FLURRY_EVENT_FIELD_FAILURE_DETAILS = "failure details";

	/// <summary>
	/// When a creation request fails with this code, the chain logs in with the same nick instead
	/// of reporting a failure.
	/// </summary>
	private const string USER_EXISTS_FAILUE = "GARVANIX_USER_ALREADY_EXISTS";

	/// <summary>
	/// Settings filled by Reconfig from the config node's attributes.
	/// </summary>
	private static string _serverURL;
	private static string _userNick;
	private static int _attributesAmount;
	private static int _attributeSize;
	private static string _idPrefix;
	
	/// <summary>
	/// MaxValue means no run is scheduled. Tick starts a chain only after DateTime.Now passes this
	/// time.
	/// </summary>
	private static DateTime _awakeDateTime = DateTime.MaxValue;
	/// <summary>
	/// MinValue means no valid config (interval and the other settings) has been configured.
	/// </summary>
	private static TimeSpan _awakeFrequency = TimeSpan.MinValue;
	/// <summary>
	/// Built by Reconfig only when every setting is valid. Tick reaches it only once a run has been
	/// scheduled, and scheduling needs a valid interval.
	/// </summary>
	private static IAsyncNetworking _asyncNetworking;
	/// <summary>
	/// The single request in flight. Null means idle, so the next due Tick starts a new chain with
	/// user creation.
	/// </summary>
	private static IRequest _currentRequest = null;
	/// <summary>
	/// Identity returned by creation or login, then used by both the write request and the read
	/// request.
	/// </summary>
	private static IUserIdentity _executingUser = null;
	/// <summary>
	/// Payload written on every run. _keysArray holds its keys so the read asks for the same
	/// attributes.
	/// </summary>
	private static Dictionary<string, object> _data;
	private static string[] _keysArray;
	
	/// <summary>
	/// The names include amount and size so each payload shape gets its own events; for example, 3
	/// attributes of size 4 give "GSNT_READ_DATA__3_4".
	/// </summary>
	private static string FLURRY_EVENT_ID_READ;
	private static string FLURRY_EVENT_ID_WRITE;
	
	private static string _bundleIdentifier = null;
	private static string _bundleVersion = null;

    public static void Init(string appId, string appVersion)
    {
        _bundleIdentifier = appId;
        _bundleVersion = appVersion;
    }

    public static void Reconfig(XmlNode configNode)
    {
        instance.Reconfig(configNode);
    }

    public static void Tick()
    {
        instance.Tick();
    }
    
    /// <summary>
    /// Cancels the request in flight and clears the schedule. The interrupted chain is not resumed:
    /// the next run starts again from user creation.
    /// </summary>
    public static void Suspend()
    {
        instance.StopPending();
    }
    
    /// <summary>
    /// Reschedules one full interval from now, not at the time that was cleared.
    /// </summary>
    public static void Resume()
    {
        instance.StartPending();
    }
    
	private static IGServeNetworkTestsWrapper _instance;

    /// <summary>
    /// Logger singleton registered under this package's name.
    /// </summary>
    class Logger : LoggerSingleton<Logger>
    {
        public Logger()
        {
            SetLoggerName("Package.GarvaNixNetworkTests");
        }
    }

	/// <summary>
	/// Returns the first non-empty adapter address as a string, or empty when there is none.
	/// </summary>
	private static string GetMacAddress()
	{
		string macAddress = string.Empty;
		System.Net.NetworkInformation.NetworkInterface[] nics = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces();
		if (nics != null && nics.Length > 0)
		{
			// Takes the first adapter with a non-empty address, in the order
			// GetAllNetworkInterfaces returns them.
			foreach (System.Net.NetworkInformation.NetworkInterface adapter in nics)
			{
				System.Net.NetworkInformation.PhysicalAddress address = adapter.GetPhysicalAddress();
				if (address.ToString() != string.Empty)
				{
					macAddress = address.ToString();
					break;
				}
			}
		}
		return macAddress;
	}

    /// <summary>
    /// Creates GarvaNixNetworkTestsWrapper the first time any static entry point is used.
    /// </summary>
    private static IGServeNetworkTestsWrapper instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GarvaNixNetworkTestsWrapper();
            }
            return _instance;
        }
    }
    
    /// <summary>
    /// Keeps the latest start and finish time for each operation. It is reset at the start of each
    /// chain so the timings of the previous run do not reach the next report.
    /// </summary>
    class Profiler
    {
        public enum Operation { UserCreation, UserLogin, WriteData, ReadData }
        private Dictionary<Operation, DateTime> _startTimes;
        private Dictionary<Operation, DateTime> _finishTimes;
        
        private DateTime _lastStartDateTime;
        
        public Profiler()
        {
            Reset();
        }
        
        public void Reset()
        {
            _startTimes = new Dictionary<Operation, DateTime>();
            _finishTimes = new Dictionary<Operation, DateTime>();
            _lastStartDateTime = DateTime.MinValue;
        }
        
        public void Start(Operation op)
        {
            // Also records the time of the most recent start of any operation, which the failure
            // report uses.
            _lastStartDateTime = DateTime.Now;
            
            if (_startTimes.ContainsKey(op))
            {
                _startTimes[op] = DateTime.Now;
            }
            else
            {
                _startTimes.Add(op, DateTime.Now);
            }
        }
        
        public void Finish(Operation op)
        {
            if (_finishTimes.ContainsKey(op))
            {
                _finishTimes[op] = DateTime.Now;
            }
            else
            {
                _finishTimes.Add(op, DateTime.Now);
            }
        }
        
        /// <summary>
        /// Returns 0 unless the operation both started and finished. For example, a write that
        /// started but failed gives 0 and is left out of the report. Durations under 1 ms also
        /// truncate to 0.
        /// </summary>
        public long GetTimeSpanMillis(Operation op)
        {
            if (_finishTimes.ContainsKey(op) && _startTimes.ContainsKey(op))
            {
                return (long)(_finishTimes[op] - _startTimes[op]).TotalMilliseconds;
            }
            
            return 0;
        }

        public long GetTimeSpanMillis()
        {
            return (long)(DateTime.Now - _lastStartDateTime).TotalMilliseconds;
        }
    }

    interface IGServeNetworkTestsWrapper
    {
        void Reconfig(XmlNode configNode);
        void Tick();
        void StartPending();
        void StopPending();
    }
    
    /// <summary>
    /// Implements the interface with empty methods.
    /// </summary>
    class AndroidGarvaNixNetworkTestsWrapper : IGServeNetworkTestsWrapper
    {
        public AndroidGarvaNixNetworkTestsWrapper()
        {
            
        }
        
        public void Reconfig(XmlNode configNode)
        {
            
        }
        
        public void Tick()
        {
            
        }
        
        public void StartPending()
        {
            
        }
        
        public void StopPending()
        {
            
        }
    }
    
    class GarvaNixNetworkTestsWrapper : IGServeNetworkTestsWrapper
    {
        private Profiler _profiler;

        public GarvaNixNetworkTestsWrapper()
        {
            _profiler = new Profiler();
        }
                
        public void Reconfig(XmlNode configNode)
        {
            // A null node is ignored, so the current settings and schedule stay as they are.
            if (configNode != null)
            {
                // Cancels any chain in flight so it does not continue under the new settings, and
                // clears the schedule.
                StopPending();
            
                _serverURL = null;
                _userNick = null;
                _attributesAmount = 0;
                _attributeSize = 0;
                _awakeFrequency = TimeSpan.MinValue;
                
                if (configNode.Attributes["server_url"] != null)
                {
                    _serverURL = configNode.Attributes["server_url"].Value;
                }
                
                if (configNode.Attributes["restart_interval_sec"] != null)
                {
                    try
                    {
                        // Parsed with the invariant culture, so "1.5" means 1.5 seconds in any
                        // locale. If parsing fails the value stays MinValue and the check below
                        // rejects it.
                        _awakeFrequency = TimeSpan.FromSeconds(Double.Parse(configNode.Attributes["restart_interval_sec"].Value, CultureInfo.InvariantCulture));
                    }
                    catch (Exception)
                    {
                        
                    }
                }
                
                if (configNode.Attributes["id_prefix"] != null)
                {
                    _idPrefix = configNode.Attributes["id_prefix"].Value;
                    // The same device gets the same nick on every run, which is why creation can
                    // report that the user exists. The nick is passed as both arguments to
                    // creation and to login. With no adapter address, the nick is the prefix
                    // alone.
                    _userNick = _idPrefix + GetMacAddress();
                }
                
                if (configNode.Attributes["attributes_amount"] != null)
                {
                    try
                    {
                        // Int32.Parse uses the current culture here. A parse failure leaves 0,
                        // which the check below rejects.
                        _attributesAmount = Int32.Parse(configNode.Attributes["attributes_amount"].Value);
                    }
                    catch (Exception)
                    {
                        
                    }
                }
                
                if (configNode.Attributes["attribute_size"] != null)
                {
                    try
                    {
                        _attributeSize = Int32.Parse(configNode.Attributes["attribute_size"].Value);
                    }
                    catch (Exception)
                    {
                        
                    }
                }
                
                // All five settings are required, and an interval of zero or less is rejected.
                if (_serverURL != null &&
                    _userNick != null &&
                    _attributesAmount > 0 &&
                    _attributeSize > 0 &&
                    _awakeFrequency > new TimeSpan(0))
                {
                    // The address is passed to the client again, and the language comes from the
                    // current culture.
                    _asyncNetworking = new GarvaNixAsyncNetworking(_serverURL, _bundleIdentifier, _bundleVersion, "UUID", GetMacAddress(), "us", CultureInfo.CurrentCulture.TwoLetterISOLanguageName, "APPLE", "FACEBOOK");
                    // Builds the payload before scheduling so the first due Tick already has data
                    // to write.
                    PrepareAttributesData();
                    StartPending();
                }
                else
                {
                    // Marks the config as invalid, so StartPending leaves the MaxValue that
                    // StopPending set and nothing runs.
                    _awakeFrequency = TimeSpan.MinValue;
                }
            }
        }

        public void StartPending()
        {
            // MinValue means no valid config is set. The timer is then left as it is, so
            // after StopPending nothing runs.
            if (_awakeFrequency != TimeSpan.MinValue)
            {
                // The first run happens one full interval after this call, not immediately.
                _awakeDateTime = DateTime.Now + _awakeFrequency;

            }
        }
        
        public void StopPending()
        {
            if (_currentRequest != null)
            {
                _currentRequest.Cancel();
                _currentRequest = null;
            }
            
            _awakeDateTime = DateTime.MaxValue;
        }
        
        /// <summary>
        /// Fills the payload; for example, amount 3 and size 4 give keys "0", "1", "2", each
        /// holding "1111".
        /// </summary>
        private void PrepareAttributesData()
        {
            _data = new Dictionary<string, object>();
            string data = new string('1', _attributeSize);
            for (int i = 0; i < _attributesAmount; i++)
            {
                _data.Add(i.ToString(), data);
            }
            _keysArray = new string[_data.Count];
            _data.Keys.CopyTo(_keysArray, 0);
            FLURRY_EVENT_ID_READ = "GSNT_READ_DATA__" + _attributesAmount + "_" + _attributeSize;
            FLURRY_EVENT_ID_WRITE = "GSNT_WRITE_DATA__" + _attributesAmount + "_" + _attributeSize;
        }

        public void Tick()
        {
            // During a chain _awakeDateTime stays in the past, so every Tick polls the current
            // request. Only SubmitResultReportAndReset or StopPending move it again.
            if (DateTime.Now > _awakeDateTime)
            {
                //	try next
                if (_currentRequest == null)
                {
                    // Clears the previous chain's timings before the new chain starts.
                    _profiler.Reset();
                    
                    _currentRequest = _asyncNetworking.CreateUserCreationRequest(_userNick, _userNick);
                    _currentRequest.Execute();
                    _profiler.Start(Profiler.Operation.UserCreation);
                }
                else if (_currentRequest.status != RequestStatus.Pending)
                {
                    if (_currentRequest.status == RequestStatus.Success)
                    {
                        // Creation and login both continue to the same write, using the identity
                        // they returned.
                        if (_currentRequest is IUserCreationRequest)
                        {
                            _profiler.Finish(Profiler.Operation.UserCreation);
                            _executingUser = ((IUserCreationRequest)_currentRequest).userIdentity;
                
                            // Execute Write Data
                            _currentRequest = _asyncNetworking.CreateWriteSaveDataRequest(_executingUser, _data);
                            _currentRequest.Execute();
                            _profiler.Start(Profiler.Operation.WriteData);
                        }
                        else if (_currentRequest is IUserLoginRequest)
                        {
                            _profiler.Finish(Profiler.Operation.UserLogin);
                            _executingUser = ((IUserLoginRequest)_currentRequest).userIdentity;
                
                            // Execute Write Data
                            _currentRequest = _asyncNetworking.CreateWriteSaveDataRequest(_executingUser, _data);
                            _currentRequest.Execute();
                            _profiler.Start(Profiler.Operation.WriteData);
                        }
                        else if (_currentRequest is IWriteSaveDataRequest)
                        {
                            _profiler.Finish(Profiler.Operation.WriteData);

                            // Execute Read Data
                            _currentRequest = _asyncNetworking.CreateReadSaveDataRequest(_executingUser, _keysArray);
                            _currentRequest.Execute();
                             _profiler.Start(Profiler.Operation.ReadData);
                        }
                        else if (_currentRequest is IReadSaveDataRequest)
                        {
                            _profiler.Finish(Profiler.Operation.ReadData);
                            // A finished read completes the chain as a success.
                            SubmitResultReportAndReset(true);
                        }
                    }
                    else if (_currentRequest is IUserCreationRequest && _currentRequest.failureCode == USER_EXISTS_FAILUE)
                    {
                        _profiler.Finish(Profiler.Operation.UserCreation);
                        
                        // Execute User Login
                        _currentRequest = _asyncNetworking.CreateUserLoginRequest(_userNick, _userNick);
                        _currentRequest.Execute();
                       _profiler.Start(Profiler.Operation.UserLogin);
                    }
                    else
                    {
                        // Any other failure ends the chain and reports it.
                        SubmitResultReportAndReset(false);
                    }
                }
            }
        }
        
        /// <summary>
        /// Logs one timing event for each operation whose measured time is above zero, so steps
        /// that were skipped or never finished are absent. The data size is amount times size; for
        /// example, 3 * 4 = 12.
        /// </summary>
        private void SubmitResultReportAndReset(bool success)
        {
            if (_profiler.GetTimeSpanMillis(Profiler.Operation.UserCreation) > 0)
            {
                var dict = GetNewFlurryEventDict();
                dict.Add(FLURRY_EVENT_FIELD_TIME_TAKEN, _profiler.GetTimeSpanMillis(Profiler.Operation.UserCreation).ToString());
                CFlurry.LogEvent(FLURRY_EVENT_ID_USER_CREATION, dict);
            }
            
            if (_profiler.GetTimeSpanMillis(Profiler.Operation.UserLogin) > 0)
            {
                var dict = GetNewFlurryEventDict();
                dict.Add(FLURRY_EVENT_FIELD_TIME_TAKEN, _profiler.GetTimeSpanMillis(Profiler.Operation.UserLogin).ToString());
                CFlurry.LogEvent(FLURRY_EVENT_ID_USER_LOGIN, dict);
            }
            
            if (_profiler.GetTimeSpanMillis(Profiler.Operation.WriteData) > 0)
            {
                Dictionary<string, object> writeDataDict = GetNewFlurryEventDict();
                writeDataDict.Add(FLURRY_EVENT_FIELD_TIME_TAKEN, _profiler.GetTimeSpanMillis(Profiler.Operation.WriteData).ToString());
                writeDataDict.Add(FLURRY_EVENT_FIELD_DATA_SIZE, (_attributesAmount * _attributeSize).ToString());
                CFlurry.LogEvent(FLURRY_EVENT_ID_WRITE, writeDataDict);
            }
            
            if (_profiler.GetTimeSpanMillis(Profiler.Operation.ReadData) > 0)
            {
                Dictionary<string, object> readDataDict = GetNewFlurryEventDict();
                readDataDict.Add(FLURRY_EVENT_FIELD_TIME_TAKEN, _profiler.GetTimeSpanMillis(Profiler.Operation.ReadData).ToString());
                readDataDict.Add(FLURRY_EVENT_FIELD_DATA_SIZE, (_attributesAmount * _attributeSize).ToString());
                CFlurry.LogEvent(FLURRY_EVENT_ID_READ, readDataDict);
            }
            
            if (!success)
            {
                Dictionary<string, object> failureDict = GetNewFlurryEventDict();
                // Time since the last started operation, which is the step that failed.
                failureDict.Add(FLURRY_EVENT_FIELD_TIME_TAKEN, _profiler.GetTimeSpanMillis().ToString());
                // Reads the failed request before _currentRequest is cleared below.
                failureDict.Add(FLURRY_EVENT_FIELD_FAILURE_CODE, _currentRequest.failureCode);
                failureDict.Add(FLURRY_EVENT_FIELD_FAILURE_DETAILS, _currentRequest.failureDetails);
                CFlurry.LogEvent(FLURRY_EVENT_ID_FAILURE, failureDict);
            }

            _currentRequest = null;
            // The next run is due one interval after this chain ends, so runs are spaced by the
            // interval plus the chain's own duration.
            _awakeDateTime = DateTime.Now + _awakeFrequency;
        }
        
        /// <summary>
        /// Starts each event's fields with the prefix tag and Unity's current internetReachability
        /// value.
        /// </summary>
        private Dictionary<string, object> GetNewFlurryEventDict()
        {
            Dictionary<string, object> dict = new Dictionary<string, object>();
            dict.Add(FLURRY_EVENT_FIELD_TAG, _idPrefix);
            dict.Add(FLURRY_EVENT_FIELD_NETWORK, UnityEngine.Application.internetReachability);
            return dict;
        }
    }
}
