using UnityEngine;
using UniRx;

/// <summary>
/// ギルド対抗戦のログ画面. システムログとギルド内チャットを切り替えて表示し、チャットを送る.
/// </summary>
public class GuildBattleLogPanel : MonoBehaviour {
    [SerializeField]
    private GuildBattleSystemLog systemLog;
    [SerializeField]
    private GuildBattleChat chat;
    [SerializeField]
    private UIButton systemLogTabButton;
    [SerializeField]
    private UIButton chatTabButton;
    [SerializeField]
    private UIInput chatInput;
    [SerializeField]
    private UIButton sendButton;
    [SerializeField]
    private UIButton closeButton;

    private bool isOpen;

    public bool IsOpen { get { return isOpen; } }

    /// <summary>
    /// 画面の準備（ボタンの割り当て）. 閉じた状態にしておく.
    /// </summary>
    public void PrepareOnce() {
        systemLogTabButton.OnClickAsObservable().Subscribe(_ => ShowSystemLog()).AddTo(this);
        chatTabButton.OnClickAsObservable().Subscribe(_ => ShowChat()).AddTo(this);
        sendButton.OnClickAsObservable().Subscribe(_ => SendChat()).AddTo(this);
        closeButton.OnClickAsObservable().Subscribe(_ => Close()).AddTo(this);

        systemLog.Prepare();
        chat.Prepare();

        isOpen = false;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// ログ画面を開く（システムログから）.
    /// </summary>
    public void Prepare() {
        isOpen = true;
        gameObject.SetActive(true);
        ShowSystemLog();
        UpdateView();
        systemLog.ResetScrollPosition();
        chat.ResetScrollPosition();
    }

    public void Close() {
        isOpen = false;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// 取得したログを表示に反映する（開いている時だけ）.
    /// </summary>
    public void UpdateView() {
        if (!isOpen) {
            return;
        }
        systemLog.UpdateView();
        chat.UpdateView();
    }

    private void ShowSystemLog() {
        systemLog.gameObject.SetActive(true);
        chat.gameObject.SetActive(false);
        chatInput.gameObject.SetActive(false);
        sendButton.gameObject.SetActive(false);
    }

    private void ShowChat() {
        systemLog.gameObject.SetActive(false);
        chat.gameObject.SetActive(true);
        chatInput.gameObject.SetActive(true);
        sendButton.gameObject.SetActive(true);
    }

    private void SendChat() {
        var message = chatInput.value;
        if (string.IsNullOrEmpty(message) || message.Trim().Length == 0) {
            return;
        }

        sendButton.isEnabled = false;
        chat.PostTextMessage(message)
            .Done(_ => chatInput.value = string.Empty)
            .Always(() => sendButton.isEnabled = true);
    }
}
