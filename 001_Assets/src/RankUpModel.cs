/*
 * Runs the rank-up effect on the quest result page. It spawns a twinkle particle under
 * EffectCamera and fills the rank and status labels. Invoke then reveals the labels after one and
 * two seconds and re-enables touch on the page. Teardown finds the particle by the name given at
 * spawn and destroys this object. The status text comes from maximum-AP and friend-limit values
 * queued on the page.
 */
using UnityEngine;

public class RankUpModel : MonoBehaviour
{
	public GameObject twinklePrefab;
	QuestResultPage page;

	public void Prepare(QuestResultPage page) {
		this.page = page;

		PrepareTwinkle();
		PrepareLabels(page.response);

		this.Invoke("ShowRankUpText", 1f);
		this.Invoke("ShowStatusUpText", 2f);
		this.Invoke("EnableTouch", 2f);
	}
	public void Teardown() {
		TeardownLabels();
		TeardownTwinkle();
		Destroy(this.gameObject);
	}

	void PrepareLabels(API.QuestResultResponse response) {
		Transform dir = this.transform.Find("Text");

		var rankText = dir.Find("Rank");
		var currentRank = UserService.Instance.Player.Rank;
		// The previous rank is shown as the current rank minus one. With rank 12 the label reads
		// "Rank11→12", with the new value in green markup.
		var rankUpMessage = string.Format("Rank{0}→[00FF00]{1}",currentRank-1,currentRank);
		rankText.GetComponent<UILabel>().text = rankUpMessage;
		
		var statusText = dir.Find("Status");
		var message = "APが全回復した";
		string staminaMessage = string.Empty;

		// Dequeue removes the old maximum while Peek leaves the new value queued for the next
		// step. For example, 120 then 125 gives a +5 message, stores 125 as MaxStamina and refills
		// AP unless IsRankupOverflow is set.
		var previousMaxStamina = page.staminaQueue.Dequeue();
		var newMaxStamina = page.staminaQueue.Peek();
		var upStamina = newMaxStamina - previousMaxStamina;
		if(upStamina > 0) {
			staminaMessage = string.Format("\n最大APが[00FF00]{0}[FFFFFF]アップ",upStamina);
			UserService.Instance.Player.MaxStamina = newMaxStamina;
			if(!UserService.Instance.Player.IsRankupOverflow){
				UserService.Instance.Player.Cure(User.CureType.RankUp);
			}
		}

		string rankMessage = string.Empty;
		var previousFriendLimit = page.friendLimitQueue.Dequeue();
		var newFriendLimit = page.friendLimitQueue.Peek();
		var upFriendLimit = newFriendLimit - previousFriendLimit;
		if (upFriendLimit > 0){
			rankMessage = string.Format("\nフレンド上限が[00FF00]{0}[FFFFFF]アップ",upFriendLimit);
		}

		var content = message + staminaMessage + rankMessage;
		statusText.GetComponent<UILabel>().text = content;
	}
	void TeardownLabels() {}

	void PrepareTwinkle() {
		var twinkle = Object.Instantiate(twinklePrefab) as GameObject;
		twinkle.transform.parent = GameObject.Find("EffectCamera").transform;
		twinkle.transform.localScale = Vector3.one;
		twinkle.transform.localPosition = Vector3.zero;
		twinkle.name = "ParticleTwinkle";
	}
	void TeardownTwinkle() {
		var twinkle = GameObject.Find("EffectCamera").transform.Find("ParticleTwinkle").gameObject;
		Destroy(twinkle);
	}

	void ShowRankUpText(){
		transform.Find("Text/Rank").gameObject.SetActive(true);
	}
	void ShowStatusUpText() {
		transform.Find("Text/Status").gameObject.SetActive(true);
	}
	void EnableTouch(){
		page.TouchEnable();
	}
}
