/*
 * When the scene starts, it reports the static score to Skillz, but only while a match is in
 * progress.
 */
using UnityEngine;

public class SubmitMenu : MonoBehaviour{
	public static int score;
	private void Start(){
		SubmitFinalScore();
	}
    private void SubmitFinalScore() {
		if (SkillzCrossPlatform.IsMatchInProgress()) {
			SkillzCrossPlatform.ReportFinalScore(score);
		}
    }
}
