/*
 * Keeps one persistent scheduler object that gets a reference time and uses it to grant a daily
 * bonus at most once per calendar day, counting consecutive days. The reference time comes from an
 * SNTP server shifted by the device's local offset, or from the device clock. Init restores the
 * last award date and streak from a "date;days" string, and Check compares them with the reference
 * time and returns the updated string. Time is requested on Start, on resume and when the device
 * date passes the date of the last fetch. Failed server queries retry every few seconds, and
 * nothing is requested until EnablePending(true).
 */
using UnityEngine;
using System.Collections;
using System;
using DaveyM69.Components;
using DaveyM69.Components.SNTP;


/// <summary>
/// Обеспечивает наличие DailyBonusScheduler в сцене.
/// Для расчета используетс мировое или локальное время.
/// </summary>
public class DailyBonus : MonoBehaviour
{
	/// <summary>
	/// Read on each time request, so changing it only affects the next request.
	/// </summary>
	public static bool UseServerTime;
	/// <summary>
	/// Defaults to false, so RequestTrueLocalTime returns without calling back until
	/// EnablePending(true) is called.
	/// </summary>
	private static bool m_enablePending;

	private void Start()
	{
		ResetAndStartPending();
	}

	private void Update()
	{
		if( _trustedLocalTime != DateTime.MinValue )
		{
			// The device date moved past the day the time was fetched, so the stored time is
			// stale; _pending stops a new request being started every frame while one is
			// outstanding.
			if( DateTime.Now.Date > _localDateWhenTrustedLocalTimeWasObtained )
			{
				if( !_pending )
				{
					ResetAndStartPending();
				}
			}
		}
	}

	private void OnApplicationPause( bool pause )
	{
		// On resume the clock may have moved while paused, so the time is fetched again.
		if( !pause )
		{
			ResetAndStartPending();
		}
	}

	private static float REQUEST_REPEAT_INTERVAL_SEC = 3;

	/// <summary>
	/// Инициализация логики ежедневной награды, вызывать ОБЯЗАТЕЛЬНО!
	/// </summary>
	public static void Init( bool useServerTime, string saveData )
	{
		UseServerTime = useServerTime;

		// With no reference time, Check grants nothing until a new time arrives.
		Instance._trustedLocalTime = DateTime.MinValue;
		Instance._localDateWhenTrustedLocalTimeWasObtained = DateTime.MinValue;

		Instance._lastAwardDate = DateTime.MinValue;
		Instance._consequtiveDays = 0;
		// If splitting or parsing fails, the defaults set above stay; if only the day count fails,
		// the parsed date is kept and the count stays 0.
		try
		{
			string[] saveArray = saveData.Split(';');
			Instance._lastAwardDate = DateTime.Parse(saveArray[0]);
            Instance._consequtiveDays = Int32.Parse(saveArray[1]);
		}
		catch
		{
		}
	}

	public static bool Check( ref int outConsequtiveDays,
			ref string saveData)
	{
		return Instance.CheckImpl(ref outConsequtiveDays, ref saveData);
	}

	public static void EnablePending(bool enable)
	{
		m_enablePending = enable;

		// Enabling starts a request only when no reference time is held; disabling keeps any time
		// already obtained.
		if (enable) 
		{
			if( Instance._trustedLocalTime == DateTime.MinValue )
			{
				Instance.ResetAndStartPending();
			}
		}
		else
		{
			Instance._pending = false;
		}
	}



	// true if reward.
	private bool CheckImpl( ref int outConsequtiveDays,
			ref string saveData)
	{
		bool rewarded = false;
		// Without a reference time nothing is awarded, but saveData is still written.
		if( _trustedLocalTime != DateTime.MinValue )
		{
			// On the first check ever the current time becomes the last award date, so Days is 0
			// and nothing is granted that day.
			if( _lastAwardDate == DateTime.MinValue )
			{
				_lastAwardDate = _trustedLocalTime;
			}

			// Only dates are compared: an award at 23:50 Monday and a reference time of 00:10
			// Tuesday give Days = 1.
			TimeSpan sinceLastAward = _trustedLocalTime.Date - _lastAwardDate.Date;

			if( sinceLastAward.Days > 0 )
			{
				if( _lastAwardDate == DateTime.MinValue )
				{
					_consequtiveDays = 0;
				}

				// A gap of exactly one day extends the streak, for example 3 to 4; a gap of two or
				// more days restarts it at 1.
				if( sinceLastAward.Days == 1 )
				{
					++_consequtiveDays;
				}
				else
				{
					_consequtiveDays = 1;
				}
				_lastAwardDate = _trustedLocalTime;

				outConsequtiveDays = _consequtiveDays;
				rewarded = true;
			}
		}

		// Written with the current culture's format, which the Parse in Init must be able to read
		// back.
		saveData = _lastAwardDate.ToString() + ";" + _consequtiveDays.ToString();

		return rewarded;
	}

	public static System.DateTime TrustedLocalTime
	{
		get {return Instance._trustedLocalTime;}
	}

	private void ResetAndStartPending()
	{
		_trustedLocalTime = DateTime.MinValue;
		_pending = true;
		RequestTrueLocalTime (TimeRecievedCallback);
	}

	private void TimeRecievedCallback(DateTime true_time)
	{
		// MinValue marks a failed request; _pending stays true and a retry is scheduled.
		if (true_time == DateTime.MinValue)
		{
			StartCoroutine(RepeatRequest());
		}
		else
		{
			_pending = false;
			_trustedLocalTime = true_time;
			// Update compares against this device date to detect a day change.
			_localDateWhenTrustedLocalTimeWasObtained = DateTime.Now.Date;
		}
	}

	IEnumerator RepeatRequest()
	{
		yield return new WaitForSeconds (REQUEST_REPEAT_INTERVAL_SEC);
		RequestTrueLocalTime (TimeRecievedCallback);
	}


	private DateTime _trustedLocalTime;
	private DateTime _localDateWhenTrustedLocalTimeWasObtained;

	private DateTime _lastAwardDate;
	private int _consequtiveDays;

	private bool _pending;

	private static DailyBonus _Instance;
	/// <summary>
	/// Created on first use by any static member and kept across scene loads through
	/// DontDestroyOnLoad.
	/// </summary>
	static DailyBonus Instance
	{
		get
		{
			if( _Instance == null )
			{
				GameObject obj = new GameObject("DailyBonusScheduler");
				DontDestroyOnLoad(obj);
				_Instance = obj.AddComponent<DailyBonus>();
			}
			return _Instance;
		}
	}

	public static void RequestTrueLocalTime( Action< DateTime > callback )
	{
		if (!m_enablePending) 
		{
			return;
		}

		if (UseServerTime) 
		{
			SNTPClient client = new SNTPClient();
			client.QueryServerCompleted += (sender, e) =>
			{
				if( !e.Succeeded )
				{
					callback(DateTime.MinValue);
					return;
				}
				// Adds the device's local-minus-UTC offset to the server receive time; with an
				// offset of +3 hours the result is shifted 3 hours.
				callback(e.Data.ReceiveDateTime + (DateTime.Now - DateTime.UtcNow) );
			};

			// If the query cannot start, failure is reported at once.
			if( !client.QueryServerAsync() )
			{
				callback(DateTime.MinValue);
			}
		}
		else
		{
			callback( DateTime.Now );
		}
	}
}
