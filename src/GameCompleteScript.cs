using UnityEngine;
using System.Collections;
/// <summary>
/// Ends the level: shows the level-complete or the level-failed panel.
/// </summary>
public class GameCompleteScript : MonoBehaviour {
	public GameObject completePanel,failedPanel;
	public void LevelComplete(){
		completePanel.SetActive(true);
	}
	public void LevelFail(){
		failedPanel.SetActive(true);
	}
	public IEnumerator gameFail(){
		yield return new WaitForSeconds(2f);
		LevelFail();
	}
}
