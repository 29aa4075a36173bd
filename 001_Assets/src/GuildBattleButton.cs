/*
 * Drives the guild battle banner button from the current battle field's phase. Prepare reads the
 * phase, loads the countdown for the waiting or battle phase, and redraws the label and banner
 * sprite. The click handler is attached only on the first Prepare and acts on whatever phase is
 * stored at click time. While a countdown is shown, Update takes the elapsed time off the timer
 * about once a second. When the timer reaches zero, Prepare runs again with the guild's current
 * field so the next phase takes over.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using static Guild;

// ギルドバトルボタンビュークラス
public class GuildBattleButton : MonoBehaviour {
    /// <summary>
    /// This is true only while UpdateButton shows a countdown; it gates all ticking in Update.
    /// </summary>
    private bool isTimer;
    private bool isPrepared;
	/// <summary>
	/// This collects real time between ticks. UpdateTimer subtracts it from timer before it is
	/// reset.
	/// </summary>
	private float intervalTime;
	private float timer;
    private UIButton button;
    private GuildBattleField field;
	private GuildBattlePhase guildBattlePhase;
    private UILabel label;

    public UIButton Button{
       get {
         if(button == null) {
           button = this.GetComponent<UIButton>();
         }
         return button;
       }
    }

    public UILabel Label {
      get {
        if(label == null) {
          // This expects a child object named "Label"; the lookup runs once and is then cached.
          label = transform.Find("Label").GetComponent<UILabel>();
        }
        return label;
      }
    }
    
    private void Update() {
        if(!isTimer) {
            return;
        }

        // Ticks fire once the collected time reaches a second. For example, frames of 0.4, 0.4 and
        // 0.3 s tick at 1.1 s, and 1.1 is taken off the timer.
        intervalTime += RealTime.deltaTime;
        if (intervalTime >= 1f) {
            UpdateTimer ();
            intervalTime = 0.0f;
        }
    }

    // 準備する
    public void Prepare(GuildBattleField field) {
    	// 初回だけ更新する
    	if (!isPrepared) {
            // The subscription is made once, so repeated Prepare calls from UpdateTimer do not
            // stack click handlers.
            PrepareOnce ();
            isPrepared = true;
        }
    	// 各パターン更新する
        this.field = field;
        // A null field gives phase None, which makes UpdateButton hide the button.
        if (this.field != null) {
            guildBattlePhase = this.field.GetGuildBattlePhase();
        } else {
            guildBattlePhase = GuildBattlePhase.None;
        }

        switch (guildBattlePhase) {
            case GuildBattlePhase.WaitBattle:
    	       timer = this.field.GetRemainderTimeForGuildBattleBegin ();
		        break;
            case GuildBattlePhase.Battle:
                timer = this.field.GetRemainderTimeForGuildBattleEnd ();
                break;
            default:
                timer = 0.0f;
                break;
        }
        UpdateButton ();
    }

    private void PrepareOnce(){
        //ボタンを更新する
		Button.OnClickAsObservable ().Subscribe (_ => {
			// This reads the phase field at click time, so it reflects the latest Prepare.
			switch (guildBattlePhase) {
			case GuildBattlePhase.Matching:
				Popup.Instance.Message ("現在準備中です。");
				break;
			case GuildBattlePhase.Totaling:
				Popup.Instance.Message ("現在集計中です。");
				break;
			case GuildBattlePhase.Finished:
				Popup.Instance.Message ("本日のギルドバトルは終了しました。");
				break;
			case GuildBattlePhase.WaitBattle:
				if (field != null) {
					// The enemy leader's icon bundle is fetched before the info popup opens.
					SingletonMonoBehaviour<ResourceService>.Instance.WillFetch (field.EnemyGuild.Master.LeaderUnit.IconAssetBundlePath, 0, false);
					SingletonMonoBehaviour<ResourceService>.Instance.Fetch ().Done (() => {
						EnemyGuildInfoPopUp popup = PopupComponent.PreparePopupPrefab<EnemyGuildInfoPopUp> ("Realm/Prefabs", "EnemyGuildInfoPopUp", null);
						popup.Open(field);
					});
				}
				break;
			case GuildBattlePhase.Battle:
				// The cast throws if the current controller is not a MyPageController.
				var controller = (MyPageController)SingletonMonoBehaviour<GameKit.LocateService>.Instance.GetCurrentController ();
				controller.SwitchGuildBattle (null);
				break;
			}
		});
    }

    private void UpdateTimer () {
        timer -= intervalTime;
		// At zero, Prepare re-reads the field, so both the phase and the timer are recomputed.
		if (timer <= 0) {
			timer = 0;
			Prepare(UserService.Instance.Guild.GetNowGuildBattleField());
		} else {
			UpdateButton ();
		}
	}

	private void UpdateButton() {
		// The gradient is on by default and turned off for the Matching, Finished and hidden
		// cases.
		Label.applyGradient = true;
        // The default of 1 is kept only in the Battle phase.
        int spriteId = 1;
		switch (guildBattlePhase) {
		case GuildBattlePhase.Matching:
			//めっちゃ短いからこの表示をすることはないと思うけど、
			//サーバ側にあわせてBattleMatching
			Label.text = string.Format ("準備中");
			isTimer = false;
			Label.applyGradient = false;
            spriteId = 3;
			break;
		case GuildBattlePhase.WaitBattle:
			// The timer is truncated first. For example, 3725.9 becomes 3725, which shows as
			// 01:02:05.
			int hour = (int)timer / (60 * 60);
			int minute = ((int)timer / 60) % 60;
			int second = (int)timer % 60;
			Label.text = string.Format ("開催まで\n{0:D2}:{1:D2}:{2:D2}", 
				hour, minute, second);
			isTimer = true;
            spriteId = 2;
			break;
		case GuildBattlePhase.Battle:
			// Hours are dropped here, so 3725 seconds shows as 02:05.
			int minutes = ((int)timer / 60) % 60;
			int seconds = (int)timer % 60;
			Label.text = string.Format ("第{0}フェーズ\n開催中\n残り時間{1:D2}:{2:D2}", 
				field.Id, minutes, seconds);
			isTimer = true;
			break;
		case GuildBattlePhase.Totaling:
			Label.text = string.Format ("現在集計中");
			isTimer = false;
            spriteId = 2;
			break;
		case GuildBattlePhase.Finished:
			Label.text = string.Format ("本日の開催は終了しました");
			isTimer = false;
			Label.applyGradient = false;
            spriteId = 3;
			break;
		case GuildBattlePhase.None:
	    default:
			// Hiding returns before the sprite fetch, so SetActive(true) below is not reached.
			this.gameObject.SetActive (false);
			isTimer = false;
			Label.applyGradient = false;
            spriteId = 3;
			return;
		}

        //バナー画像を更新する
        SingletonMonoBehaviour<ResourceService>.Instance.WillFetch ("sprites/common/installation", 0, false)
            .Subscribe (__ => {
                // The banner sprite is named "GuildBattleBanner" plus spriteId and is loaded only
                // after the bundle fetch emits.
                this.Button.normalSprite2D = SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite ("sprites/common/installation", "GuildBattleBanner"+spriteId);
                var frameSprite = Button.FindComponent<UI2DSprite>("Frame");
                frameSprite.sprite2D = SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite("sprites/common/installation", "GuildBattleBannerFrame");
            });

        // Every displayed phase reactivates the button, undoing a hide from an earlier None phase.
        this.gameObject.SetActive (true);
	}
}
