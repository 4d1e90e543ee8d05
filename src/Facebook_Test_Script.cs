/*
 * Debug screen for the social login. It shows the login state and offers login with the
 * publish_stream permission or logout. Buttons post a level boast to the wall and send a friend
 * challenge, both through GlobalManager.
 */
using UnityEngine;
using Zenmetor.Plugins.ASocial;

public class Facebook_Test_Script : MonoBehaviour
{
    void OnGUI()
    {
        if (GUILayout.Button("CLOSE"))
        {
            Application.LoadLevel("main_test_scene");
        }
        GUILayout.Label("Facebook login status: " + (Facebook.IsLoggedIn() ? "LOGGED IN" : "NOT LOGGED IN"));
        if (!Facebook.IsLoggedIn())
        {
            if (GUILayout.Button("Login"))
            {
                Facebook.Login(new string[] { "publish_stream" });
            }
        }
        else
        {
            if (GUILayout.Button("Logout !"))
            {
                Facebook.Logout();
            }
        }
        if (GUILayout.Button("Share (post to wall)"))
        {
            string link = Config.commonSettings.fb_boast_level_link;
			string description = TextManager.getString ("fb_boast_level_description");
			// The current chapter number is appended as a level query parameter, so chapter 4
			// gives the configured picture URL followed by "?level=4".
			string picture = Config.commonSettings.fb_boast_level_picture_url + "?level=" + SaveManager.instance.currentChapter.number;
			string link_text = TextManager.getString ("fb_boast_level_link_text");
			// The caption template gets the previous boss name as argument 0 and the chapter
			// number as argument 1.
			string caption_under_link = string.Format (TextManager.getString ("fb_boast_level_caption_under_link"),
				SaveManager.instance.currentChapter.prevBossName,
				SaveManager.instance.currentChapter.number);

            GlobalManager.instance.FB_PostToWall(link, description, picture, link_text, caption_under_link);
        }
		if(GUILayout.Button("SendRequestToFriend"))
		{
			// The challenge template's two arguments are filled with fixed literal text rather
			// than save data.
			string msg = string.Format(TextManager.getString("fb_challenge_friends_message"),
			                           "XXX",
			                           "XXXXXXXX");
			GlobalManager.instance.FB_SendRequestToFriend(msg, TextManager.getString("fb_challenge_friends_notification"));
		}
    }

}
