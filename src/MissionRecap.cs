using UnityEngine;

/// <summary>
/// Texts of the loading screen. Going into a mission: its title and description. Coming back
/// from one: whether it was won, why it was lost, and its statistics (labels left, values right;
/// arcade adds waves and score). Otherwise all texts are empty.
/// </summary>
public class MissionRecap
{
	public MissionRecap() { }

	public void Build(out string statLeft, out string statRight, out string title, out string reason)
	{
		statLeft = statRight = title = reason = string.Empty;

		SessionData session = SessionData.instance;
		MissionData mission = session.missionData;
		if (mission == null)
			return;

		bool played = session.isWon || session.failReason != null;
		if (session.SceneToLoad != "menu" || !played)
		{
			title = mission.title;
			reason = mission.description;
			return;
		}

		title = TextManager.getString(session.isWon ? "mission_recap_title_complete" : "mission_recap_title_failed");
		reason = session.isWon ? string.Empty : TextManager.getString(session.failReason);

		int kills = session.kill_human + session.kill_jeep + session.kill_boss + session.kill_heli;
		int seconds = Mathf.RoundToInt(session.time);
		statLeft = TextManager.getString("recap_kills") + "\n" +
			TextManager.getString("recap_headshots") + "\n" +
			TextManager.getString("recap_multikill") + "\n" +
			TextManager.getString("recap_time");
		statRight = kills + "\n" + session.headshots_total + "\n" + session.max_multikills + "\n" +
			string.Format("{0}:{1:d2}", seconds / 60, seconds % 60);

		if (session.missionType == MissionData.Type.Arcade)
		{
			statLeft += "\n" + TextManager.getString("recap_waves") + "\n" + TextManager.getString("final_score");
			statRight += "\n" + session.waves_passed + "\n" + session.scores;
		}
	}
}
