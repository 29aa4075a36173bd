/*
 * Lets the user pick one of four play styles for the guild and saves the choice only when it
 * differs from the guild's current style. A local selectedPlayStyle is shared by the closures: the
 * prepare handler seeds it from editedGuild, each style button overwrites it, and updateView
 * disables the selected style's button so it reads as chosen. OK sends the whole guild setting
 * with the new style, and Cancel closes without sending anything.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using UniRx.Triggers;

/// <summary>
/// 活動時間設定変更ポップアップ
/// </summary>
public class GuildActionPlanPopup : GuildSettingPopupBase
{
	/// <summary>
	/// 初期化の前処理
	/// </summary>
	protected override void PrepareOnce()
	{
		var popupTransform = this.transform.Find("PopUp");
		var ok = popupTransform.Find("OK").GetComponent<UIButton>();
		var cancel = popupTransform.Find("Cancel").GetComponent<UIButton>();

		ok.gameObject.GetComponent<UIPlayTween>().enabled = false;
		cancel.gameObject.GetComponent<UIPlayTween>().enabled = false;

		var playStyle = popupTransform.Find("ActionPlan");
		var actionPlanButtonMap = new Dictionary<Guild.PlayStyle, UIButton>
		{
			{ Guild.PlayStyle.Soft, playStyle.Find("1").GetComponent<UIButton>() },
			{ Guild.PlayStyle.Normal, playStyle.Find("2").GetComponent<UIButton>() },
			{ Guild.PlayStyle.Hard, playStyle.Find("3").GetComponent<UIButton>() },
			{ Guild.PlayStyle.VeryHard, playStyle.Find("4").GetComponent<UIButton>() },
		};

		// プレイスタイル
		var selectedPlayStyle = Guild.PlayStyle.Soft;

		// ボタンの状態を更新する
		Action<bool> updateView = (immediate) =>
		{
			foreach (var actionPlanButton in actionPlanButtonMap)
			{
				// The selected style's button is the only disabled one. For example, with Hard
				// selected, Soft, Normal and VeryHard stay enabled and Hard is greyed out.
				bool enabled = actionPlanButton.Key != selectedPlayStyle;
				actionPlanButton.Value.SetEnabled(enabled, immediate);
			}
		};

		// 開いた時の処理
		this.OnPrepareAsObservable().Subscribe(_ =>
		{
			// ギルド情報のプレイスタイルをセット
			selectedPlayStyle = this.editedGuild.GuildPlayStyle;

			// Passing true applies the initial state immediately on opening; taps below pass false
			// instead.
			updateView(true);
		});

		// それぞれの初期状態を設定して、タップの処理を設定する
		foreach(var actionPlanButton in actionPlanButtonMap)
		{
			// Copied into a per-iteration local so each click handler captures its own style.
			var playStyle2 = actionPlanButton.Key;
			actionPlanButton.Value.OnClickAsObservable().Subscribe(_ =>
			{
				selectedPlayStyle = playStyle2;
				updateView(false);
			});
		}

		// 決定ボタンが押された場合
		ok.OnClickAsObservable().Subscribe(_ =>
		{
			// ギルド情報の変更点を見て、プレイスタイル項目に差がある場合にはAPIを投げる。
			if (this.editedGuild.GuildPlayStyle != selectedPlayStyle)
			{
				// サーバに送る、表示用のラベル用のトランスフォームは容易されているので、失敗した場合の処理はなし
				this.UpdateGuildSetting(this.editedGuild.Name, selectedPlayStyle, this.editedGuild.NeedAuth, this.editedGuild.Memo, this.editedGuild.Recruiting).Subscribe(__ =>
				{
					// プレイスタイルを更新する
					this.editedGuild.GuildPlayStyle = selectedPlayStyle;
					this.Close();
				});
			}
			else
			{
				// 変更がなかった場合には即閉じていい
				this.Close();
			}
		});

		cancel.OnClickAsObservable().Subscribe(_ =>
		{
			this.Close();
		});
	}
}
