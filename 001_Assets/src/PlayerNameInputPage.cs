/*
 * Asks the player for a name in a pop-up, sends it to the server and advances the tutorial on
 * success. Components are looked up under PopUp in PrepareOnce, events are wired once asset
 * bundles are ready, and the pop-up tween plays forward on show and backward on teardown.
 */
using System;

using UniRx;

public class PlayerNameInputPage : ObservablePage {

  private UIInput playerNameInput;
  private UIButton okButton;
  private UIPlayTween transitionTween;

  public PlayerNameInputPage() {}

  protected override void PrepareOnce() {
    this.UseBackground("MyPage/RealmBG");
    this.HideHeader();
    this.HideFooter();
    this.HideSubHeader();
    this.HideSubFooter();

    this.PrepareCache();

    this.OnPrepareAssetBundleAsObservable()
        .Subscribe(_ => { 
          this.PrepareEvents();
          this.transitionTween.Play(true);  
        })
        .AddTo(this);

    this.OnTeardownAsObservable()
        .Subscribe(_ => { 
          this.transitionTween.Play(false);
        })
        .AddTo(this);
  }

  private void PrepareCache() {
    this.transitionTween = transform.FindComponent<UIPlayTween>("PopUp");
    this.playerNameInput = transform.FindComponent<UIInput>("PopUp/PlayerName/Text");
    this.okButton = transform.FindComponent<UIButton>("PopUp/OK");
  }

  private void PrepareEvents() {
    this.okButton.OnClickAsObservable().Subscribe(_ => {
          this.OnClickOk();
        }).DisposeWhenTeardown(this);

    // Binding onChange and then calling OnChange once makes the OK button start disabled for an
    // empty field and follow every edit.
    EventDelegate.Set(this.playerNameInput.onChange, new EventDelegate.Callback(this.OnChange));
    this.OnChange();
  }

  private void OnChange() {
    if (string.IsNullOrEmpty(this.playerNameInput.value)) {
      this.okButton.isEnabled = false;
    }
    else {
      this.okButton.isEnabled = true;
    }
  }

  public void OnClickOk() {
      var playerName = this.playerNameInput.value;
      // OnChange only rejects empty text, so a name made of spaces still enables OK; this check
      // catches it, shows a message and clears the field.
      if (!this.ValidatePlayerName(playerName)) {
        Popup.Instance.Message("プレイヤー名を入力してください").Done(() => {
          this.playerNameInput.value = string.Empty;
          });
        return;
      }

      var request = new API.UpdatePlayerInformationRequest();
      request.Name = playerName;
      // The current message is resent unchanged so that only the name is updated.
      request.Message = SingletonMonoBehaviour<UserService>.Instance.Player.Message;
      API.Requester.StartWith(request)
        .Done(res => {
          var response = res as API.UpdatePlayerInformationResponse;
          // Local player data changes only after the server accepts the name; a failed request
          // leaves the tutorial step where it is.
          SingletonMonoBehaviour<UserService>.Instance.Player.Name = playerName;
          SingletonMonoBehaviour<UserService>.Instance.Player.NameUpdatableAt = response.NameUpdatableAt;

          this.ProgressTutorialStep();
        });
  }

  private bool ValidatePlayerName(string playerName) {

    if (string.IsNullOrEmpty(playerName) || StringExtensions.IsNullOrWhiteSpace(playerName)) {
      return false;
    }

    return true;
  }
}
