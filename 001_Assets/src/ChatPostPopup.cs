/*
 * Asks the player to confirm a chat message before it is posted. Open stores the topic and text
 * and opens the popup. The wiring made in PrepareOnce shows the text, and OK posts it and then
 * closes, storing either Success or the server error code, cast to TopicState, in Result.
 */
using UniRx;

public class ChatPostPopup : PopupComponent
{
  private Topic topic;
  private string message;
  public TopicState Result { get; private set; }

  public Promises.Promise Open(Topic topic, string message)
  {
    this.topic = topic;
    this.message = message;
    return Open();
  }

  protected override void PrepareOnce()
  {
    transform.GetComponentsInChildren<UIPlayTween>().ForEach(t => t.enabled = false);

    var popupTransform = transform.Find("PopUp");
    var messageLabel = popupTransform.Find("Comment/BG/Text").GetComponent<UILabel>();
    var okButton = popupTransform.Find("OK").GetComponent<UIButton>();
    var cancelButton = popupTransform.Find("Cancel").GetComponent<UIButton>();
    Result = TopicState.None;

    OnPrepareAsObservable().Subscribe(_ =>
        {
          // The label is filled on each prepare, because Open can supply a different message each
          // time.
          messageLabel.text = message;
        });

    okButton.OnClickAsObservable().Subscribe(_ =>
        {
          PostMessage();
        });

    cancelButton.OnClickAsObservable().Subscribe(_ =>
        {
          Close();
        });
  }

  private void PostMessage()
  {
    topic.PostTextMessage(message).Done(_ =>
    {
      Result = TopicState.Success;
    }).Fail(res =>
    {
      var error = res as API.ErrorResponse;
      // The numeric error code is cast straight to TopicState, so server codes line up with values
      // such as MissingGuild that the page reacts to.
      Result = (TopicState) error.Code;
    }).Always(() =>
    {
      Close();
    });
  }
}
