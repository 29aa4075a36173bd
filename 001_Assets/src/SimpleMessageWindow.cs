using UnityEngine;

// one message window of MessageWindowService: speaker, face and the message typed out.
public class SimpleMessageWindow : MonoBehaviour, MessageWindowService.IMessageWindow<SimpleMessageWindow> {
  [SerializeField] UILabel speakerLabel;
  [SerializeField] UILabel messageLabel;
  [SerializeField] UI2DSprite faceSprite;
  [SerializeField] GameObject backgroundObject;

  TypewriterEffect typewriter;
  bool isPlaying;

  public bool IsPlaying { get { return this.isPlaying; } }

  public void SetBackgroundActive(bool isActive) {
    this.backgroundObject.SetActive(isActive);
  }

  public void Play(MessageWindowService.Paragraph paragraph) {
    // speaker.
    this.speakerLabel.gameObject.SetActive(!string.IsNullOrEmpty(paragraph.Speaker));
    this.speakerLabel.text = paragraph.Speaker ?? string.Empty;

    // face.
    var facePath = paragraph.CharacterSpritePath;
    if (facePath != null) {
      this.faceSprite.gameObject.SetActive(true);
      this.faceSprite.sprite2D = SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite(facePath, paragraph.FaceId);
    } else {
      this.faceSprite.gameObject.SetActive(false);
      this.faceSprite.sprite2D = null;
    }

    // voice.
    if (!string.IsNullOrEmpty(paragraph.Voice)) {
      SingletonMonoBehaviour<AudioService>.Instance.PlayVoice(paragraph.Voice);
    }

    // message with typewriter.
    this.messageLabel.text = paragraph.Message;
    this.typewriter = NGUITools.AddMissingComponent<TypewriterEffect>(this.messageLabel.gameObject);
    this.typewriter.keepFullDimensions = true;
    this.typewriter.onFinished.Clear();
    this.typewriter.onFinished.Add(new EventDelegate(() => {
      this.isPlaying = false;
    }));
    this.isPlaying = true;
    this.typewriter.ResetAndPlay();
  }

  public void Stop() {
    if (this.isPlaying && this.typewriter != null) {
      this.typewriter.Finish();
    }
    this.isPlaying = false;
  }
}
