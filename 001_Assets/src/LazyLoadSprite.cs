/*
 * Loads a sprite into a UI2DSprite through ResourceService. It loads at once when the texture is
 * already loaded, and otherwise through an asynchronous subscription held in a CompositeDisposable
 * that is cancelled on disable, destroy or a new load. A cancelled load leaves the state at
 * Loading, so a later OnEnable starts it again.
 */
using UniRx;
using UnityEngine;

public class LazyLoadSprite : MonoBehaviour
{
    [SerializeField]
    public UI2DSprite sprite;

    [SerializeField]
    string assetPath;

    [SerializeField]
    string spriteName;

    State state;
    CompositeDisposable cancel = new CompositeDisposable();

    /// <summary>
    /// Falls back to the UI2DSprite on this object when the serialized field is unset.
    /// </summary>
    public UI2DSprite Sprite
    {
        get
        {
            if (sprite == null)
            {
                sprite = GetComponent<UI2DSprite>();
            }
            return sprite;
        }
    }

    public bool IsLoading
    {
        get
        {
            return state == State.Loading;
        }
    }

    // MEMO: 起動直後にOnPauseが走ると、直後にOnEnable/Loadが実行される。
    //       読み込み完了前にDestroyされた時のLoadSpriteAsyncのキャンセル対応で、この処理を入れている。
    //       またインスタンスの再利用があると、先にキャンセルにより読み込みが中断された状態で、
    //       キャンセルが起きないままLoadSpriteAsyncが走る可能性を考えて、その対応を入れている。
    void OnEnable()
    {
        if (IsLoading)
        {
            Load();
        }
    }

    void OnDisable()
    {
        // Disposing cancels a pending async load but keeps state at Loading, which lets OnEnable
        // resume it.
        Dispose();
    }

    void OnDestroy()
    {
        Dispose();
    }

    enum State
    {
        Init,
        Loading,
        Loaded,
    }

    public void Load(string assetPath, string spriteName)
    {
        if (Sprite == null)
        {
            return;
        }

        this.assetPath = assetPath;
        this.spriteName = spriteName;
        Load();
    }

    public void Load()
    {
        if (Sprite == null)
        {
            return;
        }

        // State is set before the inactive early return so that OnEnable still sees Loading and
        // retries.
        state = State.Loading;
        Dispose();
        // すでにロードされていればActive中ならすぐにOnLoadが走る。そうでなければ走らない。
        var isAlreadyLoaded = ResourceService.Instance.IsLoaded<Texture2D>(assetPath);
        if (isAlreadyLoaded)
        {
            var sprite = ResourceService.Instance.LoadSprite(assetPath, spriteName);
            OnLoad(sprite);
        }
        else
        {
            if (!Sprite.gameObject.activeInHierarchy)
            {
                // Active状態になった時に、再度、Loadが呼ばれるので、読み込まない
                return;
            }

            // Recreated here because Dispose left cancel null.
            cancel = new CompositeDisposable();
            ResourceService.Instance.LoadSpriteAsync(assetPath, spriteName)
                .Subscribe((sprite) =>
                        {
                            OnLoad(sprite);
                        }).AddTo(cancel);
        }
    }

    void OnLoad(Sprite sprite)
    {
        Sprite.sprite2D = sprite;
        state = State.Loaded;
    }

    void Dispose()
    {
        // Nulling the field makes a second call do nothing.
        if (cancel != null)
        {
            cancel.Dispose();
            cancel = null;
        }
    }
}
