/*
 * On Start, fills the recap screen's text children from MissionRecap.Build, writing each string
 * both to a SpriteText and to its "shadow" child. Arcade missions use the arcade_recap_right
 * column and hide the renderers of the standard recap_right pair; other missions do the reverse.
 * Every named child path has to exist, because each FindChild result is used without a null check.
 */
using UnityEngine;

public class LoadingMissionRecap : MonoBehaviour
{	
	MissionRecap recapBuilder = new MissionRecap();
	

	void Start()
	{
		string title, reason, statLeft, statRight;
		// Build fills its out arguments in the order left stats, right stats, title, reason, which
		// differs from the order of the local declarations.
		recapBuilder.Build(out statLeft, out statRight, out title, out reason);
		
		transform.FindChild("recap_reason").GetComponent<SpriteText>().Text = reason;
		transform.FindChild("recap_reason/shadow").GetComponent<SpriteText>().Text = reason;
		
		transform.FindChild("base/title").GetComponent<SpriteText>().Text = title;
		
		transform.FindChild("recap_left").GetComponent<SpriteText>().Text = statLeft;
		transform.FindChild("recap_left/shadow").GetComponent<SpriteText>().Text = statLeft;

		if (SessionData.instance.missionType == MissionData.Type.Arcade)
		{
			transform.FindChild("arcade_recap_right").GetComponent<SpriteText>().Text = statRight;
			transform.FindChild("arcade_recap_right/shadow").GetComponent<SpriteText>().Text = statRight;
            
            transform.FindChild("recap_right").renderer.enabled = false;
            transform.FindChild("recap_right/shadow").renderer.enabled = false;
		}
		else
		{
			transform.FindChild("recap_right").GetComponent<SpriteText>().Text = statRight;
			transform.FindChild("recap_right/shadow").GetComponent<SpriteText>().Text = statRight;
            
            transform.FindChild("arcade_recap_right").renderer.enabled = false;
            transform.FindChild("arcade_recap_right/shadow").renderer.enabled = false;
            
		}
	}
}
