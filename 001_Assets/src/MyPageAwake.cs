using System;
using UniRx;
using UnityEngine;

/// <summary>
/// キャラクターの覚醒演出(マイページのL4に置かれる)
/// 覚醒アニメーションとキャラクターのイラストを出し、演出が終わると通知する
/// </summary>
public class MyPageAwake : MonoBehaviour
{
    private const float AWAKE_SECONDS = 2.5f;
    private const string ANIMATION_PREFAB_PATH = "Commons/Animation/SS/Gacha/Awake/kakusei";

    private GameObject animationObject;
    private IDisposable showing;

    /// <summary>
    /// 覚醒演出を出す。演出が終わると値を一つ流して完了する
    /// autoHideなら演出の終わりで自分で隠れる
    /// </summary>
    public IObservable<UniRx.Unit> Show(int unitMasterId, bool autoHide)
    {
        var finished = new AsyncSubject<UniRx.Unit>();
        var resourceService = SingletonMonoBehaviour<ResourceService>.Instance;
        var illustPath = Unit.GetIllustAssetBundlePath(UnitType.Hero, unitMasterId);

        gameObject.SetActive(true);
        resourceService.WillFetch(MyPageManager.AWAKE_ASSET_BUNDLE_PATH);
        resourceService.WillFetch(illustPath);

        Dispose();
        showing = resourceService.FetchAsObservable()
            .SelectMany(_ => {
                PrepareView(illustPath);
                return Observable.Timer(TimeSpan.FromSeconds(AWAKE_SECONDS));
            })
            .First()
            .Subscribe(_ => {
                if (autoHide) {
                    Hide();
                }
                finished.OnNext(UniRx.Unit.Default);
                finished.OnCompleted();
            });

        return finished;
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// 読み込んだ演出を片付ける
    /// </summary>
    public void Teardown()
    {
        Dispose();
        if (animationObject != null) {
            Destroy(animationObject);
            animationObject = null;
        }
        var illust = transform.Find("Illust");
        if (illust != null) {
            illust.GetComponent<UI2DSprite>().sprite2D = null;
        }
    }

    private void PrepareView(string illustPath)
    {
        var resourceService = SingletonMonoBehaviour<ResourceService>.Instance;
        transform.Find("Illust").GetComponent<UI2DSprite>().sprite2D = resourceService.LoadSprite(illustPath);

        if (animationObject == null) {
            var prefab = resourceService.Load<GameObject>(ANIMATION_PREFAB_PATH);
            if (prefab != null) {
                animationObject = NGUITools.AddChild(gameObject, prefab);
            }
        }
        if (animationObject != null) {
            animationObject.SetActive(true);
        }
    }

    private void Dispose()
    {
        if (showing != null) {
            showing.Dispose();
            showing = null;
        }
    }
}
