/*
 * Debug screen that asks an SNTP server for the time and shows it as local time, next to the
 * device clock and the difference between them. RequestTrueLocalTime reports DateTime.MinValue
 * through its callback when the query cannot start or does not succeed, so callers must read that
 * value as no answer.
 */
using System;
using UnityEngine;

using DaveyM69.Components;

public class SNTP_Test_Script : MonoBehaviour {

    void OnGUI()
    {
        if (GUILayout.Button("CLOSE"))
        {
            Application.LoadLevel("main_test_scene");
        }

        if (GUILayout.Button("GetNow"))
        {
            RequestTrueLocalTime((System.DateTime res) =>
            {
                m_trueLocalTime = res;
            });
        }

        System.DateTime dtClient = System.DateTime.Now;
        GUILayout.Label("server based true local time: " + m_trueLocalTime);
        GUILayout.Label("client local time: " + dtClient);
        // Before the first reply m_trueLocalTime is DateTime.MinValue.
        System.TimeSpan ts = (dtClient - m_trueLocalTime);
        GUILayout.Label("delta: " + ts);
    }

    public static void RequestTrueLocalTime(System.Action<System.DateTime> callback)
    {
        SNTPClient sntpc = new SNTPClient();
        sntpc.QueryServerCompleted += (object sender, DaveyM69.Components.SNTP.QueryServerCompletedEventArgs e) => 
        {
            if (e.Succeeded == false)
            {
                callback(System.DateTime.MinValue);
                return;
            }

            // Treats the server's receive time as UTC and adds the device's current
            // local-minus-UTC offset; in a +2 h zone, 10:00 becomes 12:00.
            callback(e.Data.ReceiveDateTime + (System.DateTime.Now - System.DateTime.UtcNow));
        };

        // A false return from starting the query is reported immediately as MinValue.
        if (!sntpc.QueryServerAsync())
        {
            callback(System.DateTime.MinValue);
        }
    }

    private System.DateTime m_trueLocalTime;
}
