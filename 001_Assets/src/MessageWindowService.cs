/*
 * Plays a dialogue sequence. A list of paragraph responses becomes Paragraph objects in a
 * MessageReader, and their face, voice and still assets are fetched through ResourceService. A
 * coroutine then shows one paragraph at a time in a window instantiated from a prefab. Each
 * paragraph waits for one signal on onNext, which OnTap and the back key raise. Only one window
 * exists at a time, and a second Play waits for it to go. Energy saving is requested from
 * PerformanceService while playing and released in Teardown, which also destroys the window.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using UniLinq;

public class MessageWindowService : SingletonMonoBehaviour<MessageWindowService> {
  public interface IMessageWindow<T> where T : MonoBehaviour {
    void Play(Paragraph paragraph);
    void Stop();
    bool IsPlaying { get; }
  }

  /// <summary>
  /// An immutable copy of one paragraph response, plus the resource paths derived from it.
  /// </summary>
  public class Paragraph {
    public Paragraph(API.SimpleMessageParagraphResponse paragraph) {
      this.CharacterId = paragraph.CharacterId;
      this.FaceId = paragraph.FaceId;
      this.Message = paragraph.Message;
      this.Speaker = paragraph.Speaker;
      this.Voice = paragraph.Voice;
      this.Still = paragraph.Still;
    }

    public int CharacterId { get; private set; }
    public string FaceId { get; private set; }
    public string Message { get; private set; }
    public string Speaker { get; private set; }
    public string Voice { get; private set; }
    public string Still { get; private set; }

    /// <summary>
    /// A CharacterId of 0 means no face. Otherwise id 12 gives Sprites/Story/Face/12.
    /// </summary>
    public string CharacterSpritePath {
      get {
        if (this.CharacterId == 0) {
          return null;
        }
        return string.Format("Sprites/Story/Face/{0}", this.CharacterId);
      }
    }

    public string VoicePath {
      get {
        if (string.IsNullOrEmpty(this.Voice)) {
          return null;
        }
        return string.Format("Sounds/Voice/{0}", this.Voice);
      }
    }

    public bool HasStill { get { return !string.IsNullOrEmpty(this.Still); } }
  }

  // message

  [SerializeField] GameObject overlayObject;
  [SerializeField] GameObject overlayOKObject;
  [SerializeField] GameObject overlayBackObject;
  [SerializeField] UI2DSprite stillSprite;

  /// <summary>
  /// Indexed by the integer value of MessageWindowPosition.
  /// </summary>
  [SerializeField] Transform[] anchors;

  GameObject windowPrefab;

  public GameObject WindowPrefab {
    get {
      if (windowPrefab == null) {
        windowPrefab = Resources.Load<GameObject>("Tutorial/Prefabs/Window");
      }
      return windowPrefab;
    }
  }

  SimpleMessageWindow window;
  MessageReader reader;
  Subject<UniRx.Unit> onNext = new Subject<UniRx.Unit>();

  string currentStill;

  //
  // public methods.
  //

  public IObservable<UniRx.Unit> Play(List<API.SimpleMessageParagraphResponse> paragraphs) {
    return this.Play(paragraphs, MessageWindowPosition.Top);
  }

  public IObservable<UniRx.Unit> Play(List<API.SimpleMessageParagraphResponse> paragraphs, MessageWindowPosition position) {
    // wait for the shown message to end.
    if (this.window != null) {
      // Polls every frame until the current window is torn down, then retries with the same
      // arguments, so overlapping calls play one after another.
      return Observable.EveryUpdate().First(_ => this.window == null).SelectMany(_ => this.Play(paragraphs, position));
    }
    // Nothing is created until the observable is subscribed. Finally runs Teardown whether the
    // sequence completes, errors or is disposed.
    return Observable.Create<UniRx.Unit>((observer) => {
      // create window instance.
      var obj = NGUITools.AddChild(this.gameObject, this.WindowPrefab);
      this.window = obj.GetComponent<SimpleMessageWindow>();
      this.window.transform.localPosition = this.GetAnchorLocalPosition(position);
      this.window.SetBackgroundActive(false);
      // show overlay.
      this.overlayObject.SetActive(true);
      // destroy current still.
      this.HideStill();
      this.reader = new MessageReader(paragraphs);
      // preserve memory.
      SingletonMonoBehaviour<PerformanceService>.Instance.SaveEnergy(this);

      // fetch resource's assets.
      return this.WillFetchAssets()
        .SelectMany(_ => Observable.FromCoroutine(this.PlayMessageCoroutine))
        .Finally(() => {
        // reset performance.
        this.Teardown();
      })
      .Subscribe(observer);
    });
  }

  /// <summary>
  /// Undoes Play: it releases the PerformanceService request registered under this instance,
  /// destroys the window and drops the reader. With no window, only the energy release and the
  /// reader reset happen.
  /// </summary>
  public void Teardown() {
    // release energy saving.
    SingletonMonoBehaviour<PerformanceService>.Instance.RestituteEnergy(this);

    if (this.window != null) {
      // destroy window.
      UnityEngine.Object.Destroy(this.window.gameObject);
      this.window = null;
    }

    this.reader = null;
  }

  Vector3 GetAnchorLocalPosition(MessageWindowPosition position) {
    var index = (int)position;
    // ElementAtOrDefault returns null for an index outside the array, so an unknown position falls
    // back to the parent's origin.
    var target = this.anchors.ElementAtOrDefault(index);
    if (target == null) {
      return Vector3.zero;
    }
    return this.anchors[index].localPosition;
  }

  IEnumerator PlayMessageCoroutine() {
    // CurrentParagraph is null for an empty list, so nothing plays. NextParagraph returns null
    // after the last paragraph, which ends the loop.
    for (var paragraph = this.reader.CurrentParagraph; paragraph != null; paragraph = this.reader.NextParagraph()) {
      if (paragraph.HasStill) {
        // A still is reloaded only when the path changes, so consecutive paragraphs sharing one
        // still keep it on screen.
        if (paragraph.Still != currentStill) {
          this.ShowStill(paragraph);
        }
      } else {
        this.HideStill();
      }
      yield return this.PlayCoroutine(paragraph);
    }

    // HideStill turns the overlay back on, so it must run before the overlay is switched off.
    this.HideStill();
    this.overlayObject.SetActive(false);
  }

  /// <summary>
  /// A paragraph with no text hides the window but still waits for a tap. The returned yield
  /// instruction completes on the first onNext signal after this call.
  /// </summary>
  IEnumerator PlayCoroutine(Paragraph paragraph) {
    // setup message window.
    if (!string.IsNullOrEmpty(paragraph.Message)) {
      this.window.gameObject.SetActive(true);
      this.window.Play(paragraph);
    } else {
      this.window.gameObject.SetActive(false);
    }
    // wait on tap.
    return this.onNext.AsObservable().Take(1).ToYieldInstruction();
  }

  /// <summary>
  /// Records the path before loading, so a path whose sprite fails to load is not tried again for
  /// following paragraphs with the same path. While a still is shown, the plain overlay is swapped
  /// for the OK and back overlays, and the back key advances the message.
  /// </summary>
  void ShowStill(Paragraph paragraph) {
    // keep current still path.
    this.currentStill = paragraph.Still;

    // load sprite.
    var sprite = SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite(paragraph.Still);
    if (sprite == null) {
      return;
    }

    // handle sprite.
    this.stillSprite.gameObject.SetActive(true);
    this.stillSprite.sprite2D = sprite;

    // handle overlay.
    this.overlayObject.SetActive(false);
    this.overlayOKObject.SetActive(true);
    this.overlayBackObject.SetActive(true);

    // handle input.
    SingletonMonoBehaviour<BackKeyService>.Instance.AddHandler(this.PressBackKey);
  }

  /// <summary>
  /// Advances exactly as a tap on a finished message does.
  /// </summary>
  void PressBackKey() {
    // skip.
    this.onNext.OnNext(UniRx.Unit.Default);
  }

  /// <summary>
  /// Resets the still state and restores the plain overlay. Play also calls it at the start to
  /// clear anything left from an earlier run.
  /// </summary>
  void HideStill() {
    // handle sprite.
    this.stillSprite.sprite2D = null;
    this.stillSprite.gameObject.SetActive(false);
    this.currentStill = null;

    // handle overlay.
    this.overlayObject.SetActive(true);
    this.overlayOKObject.SetActive(false);
    this.overlayBackObject.SetActive(false);

    // handle input.
    SingletonMonoBehaviour<BackKeyService>.Instance.RemoveHandler(this.PressBackKey);
  }

  /// <summary>
  /// Face and voice entries use the derived Resources paths, while stills use the raw Still value.
  /// Duplicates are removed only within each kind. Every path is queued with WillFetch, and one
  /// FetchAsObservable call loads them.
  /// </summary>
  IObservable<UniRx.Unit> WillFetchAssets() {
    var withFace = this.reader.ParagraphList.Where(p => p.CharacterId > 0).Select(p => p.CharacterSpritePath).Distinct();
    var withVoice = this.reader.ParagraphList.Where(p => !string.IsNullOrEmpty(p.Voice)).Select(p => p.VoicePath).Distinct();
    var withStill = this.reader.ParagraphList.Where(p => !string.IsNullOrEmpty(p.Still)).Select(p => p.Still).Distinct();
    var all = withFace.Concat(withVoice).Concat(withStill);

    // only add fetch instruction.
    foreach (var path in all) {
      SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(path);
    }

    // return observable.
    return SingletonMonoBehaviour<ResourceService>.Instance.FetchAsObservable();
  }

  //
  // callbacks.
  //

  public void OnTap() {
    // With no window there is nothing to finish, so the tap just advances.
    if (this.window == null) {
      this.onNext.OnNext(UniRx.Unit.Default);
      return;
    }

    // A tap while the window is playing calls Stop. The next tap advances.
    if (this.window.IsPlaying) {
      this.window.Stop();
    } else {
      this.onNext.OnNext(UniRx.Unit.Default);
    }
  }

  public void PlaySE() {
    SoundEffect.PlaySE(SingletonMonoBehaviour<AudioService>.Instance, SoundEffect.Key.EnterLarge);
  }

  /// <summary>
  /// A cursor over the converted paragraphs. NextParagraph and PreviousParagraph return null
  /// instead of moving past either end.
  /// </summary>
  class MessageReader {
    int indexOfParagraph = 0;

    public MessageReader(List<API.SimpleMessageParagraphResponse> paragraphs) {
      this.indexOfParagraph = 0;
      this.ParagraphList = new List<Paragraph>(paragraphs.Count);
      foreach (var item in paragraphs) {
        this.ParagraphList.Add(new Paragraph(item));
      }
    }

    public List<Paragraph> ParagraphList { get; private set; }

    public bool HasPrevious {
      get { return this.ParagraphList.Count >= 0 && this.indexOfParagraph > 0; }
    }

    public bool HasNext {
      // With 3 paragraphs at index 2, 3 < 3 is false, so NextParagraph returns null at the last
      // paragraph without moving.
      get { return this.indexOfParagraph + 1 < this.ParagraphList.Count; }
    }

    public Paragraph CurrentParagraph {
      get {
        if (this.ParagraphList.Count <= this.indexOfParagraph) {
          return null;
        }
        return this.ParagraphList[this.indexOfParagraph];
      }
    }

    public Paragraph NextParagraph() {
      if (!this.HasNext) {
        return null;
      }
      ++this.indexOfParagraph;
      return this.ParagraphList[this.indexOfParagraph];
    }

    public Paragraph PreviousParagraph() {
      if (!this.HasPrevious) {
        return null;
      }
      --this.indexOfParagraph;
      return this.ParagraphList[this.indexOfParagraph];
    }
  }
}
