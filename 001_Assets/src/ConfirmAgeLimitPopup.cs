using Promises;
using UnityEngine;

/// <summary>
/// ルナストーン購入前の年齢確認ポップアップ
/// 押された年齢ボタンのPromiseが解決する
/// </summary>
public class ConfirmAgeLimitPopup : MonoBehaviour
{
	private static ConfirmAgeLimitPopup instance;

	public static ConfirmAgeLimitPopup Instance
	{
		get
		{
			if (instance == null)
			{
				instance = GameObject.Find("L5").transform.Find("ConfirmAgeLimitPopUp").gameObject.AddMissingComponent<ConfirmAgeLimitPopup>();
			}
			return instance;
		}
	}

	private Transform PopupTransform
	{
		get { return transform.Find("PopUp"); }
	}

	public void Open()
	{
		PopupTransform.Find("Title").GetComponent<UILabel>().text = "年齢確認";
		PopupTransform.Find("Message").GetComponent<UILabel>().text = "年齢を選択してください";
		PopupTransform.Find("CloseButton").GetComponent<UIButton>().SetOnClick(Close);
		gameObject.SetActive(true);
	}

	public void Close()
	{
		gameObject.SetActive(false);
	}

	/// <summary>16歳未満</summary>
	public Promise PrepareUnder16Button()
	{
		return PrepareButton("Under16Button");
	}

	/// <summary>16歳以上20歳未満</summary>
	public Promise PrepareUnder20Button()
	{
		return PrepareButton("Under20Button");
	}

	/// <summary>20歳以上</summary>
	public Promise PrepareOver20Button()
	{
		return PrepareButton("Over20Button");
	}

	private Promise PrepareButton(string buttonName)
	{
		var deferred = new Deferred();
		PopupTransform.Find(buttonName).GetComponent<UIButton>().SetOnClick(() =>
		{
			Close();
			deferred.Resolve();
		});
		return deferred;
	}
}
