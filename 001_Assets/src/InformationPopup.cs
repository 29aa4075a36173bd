/*
 * Popup hosting an in-game browser for information pages on the host and protocol from Setting.
 * Opening it loads the what's-new page, and teardown closes the browser. It tracks whether the
 * what's-new page or the event page is loaded. Show loads a URL or path; when the tracked type
 * differs it first reopens the what's-new page and defers the load until the browser finishes
 * loading. The popup closes when the app pauses and destroys itself when disabled after
 * preparation.
 */
using System;
using UniRx;
using UnityEngine;

public class InformationPopup : PopupComponent
{
    [SerializeField]
    private InformationBanner bannerManager;
    [SerializeField]
    private InformationBrowser browser;
    [SerializeField]
    private UIButton cancelButton;

    [SerializeField]
    private UIGrid carouselGrid;
    private UICenterOnChild carouselCenterOnChild;

    public enum PageType
    {
        WhatsNew,
        Event
    }
    private PageType pageType;
    private API.InformationBannerListResponse response;

    private string WhatsNewURL
    {
        get
        {
            return GetURL("/information/whats_new");
        }
    }

    private string EventURL
    {
        get
        {
            return GetURL("/information/event");
        }
    }

    private string GetURL(string path)
    {
        return string.Format("{0}://{1}{2}",
            Setting.Instance.InformationProtocol,
            Setting.Instance.InformationHost,
            path);
    }

    protected override void PrepareOnce()
    {
        browser.Camera = UnityEngine.GameObject.Find("MyPageRoot/UI Root/Camera").GetComponent<Camera>();
        browser.RootPopup = this;

        bannerManager.Prepare(this);

        carouselGrid.Reposition();
        carouselCenterOnChild = carouselGrid.GetComponent<UICenterOnChild>();
        var carouselFlick = carouselGrid.GetComponent<FlickCarouselComponent>();
        carouselFlick.Prepare(carouselCenterOnChild);
        carouselFlick.onFlick = (_) => SoundEffect.PlaySE(SingletonMonoBehaviour<AudioService>.Instance, SoundEffect.Key.SwipeNormal);

        OnPrepareAsObservable().Subscribe(_ =>
        {
            pageType = PageType.WhatsNew;
            SetBackKey(OnClose);
        });

        OnOpenAsObservable().Subscribe(_ =>
        {
            OpenAllPage();
        });

        OnTeardownAsObservable().Subscribe(_ =>
        {
            browser.Close(null);
        });
    }

    private void OpenAllPage()
    {
        pageType = PageType.WhatsNew;
        browser.Open(WhatsNewURL);
    }

    private void OpenEventPage()
    {
        pageType = PageType.Event;
        browser.Open(EventURL);
    }

    public void Show(PageType pageType, string urlOrPath)
    {
        var url = urlOrPath;
        // Anything not starting with http is taken as a path on the information host, e.g.
        // /information/event is expanded through GetURL.
        if(urlOrPath.IndexOf("http") != 0 )
        {
            url = GetURL(urlOrPath);
        }

        if (this.pageType != pageType)
        {
            // The deferred load runs half a second after the browser's next finished load, once
            // only, because the browser clears this callback after calling it.
            browser.onFinishedLoading = () => {
                Observable.Timer(TimeSpan.FromSeconds(0.5)).Subscribe(_ => {
                    Load(url);
                });
            };
            // When the tracked type is already WhatsNew this returns without reopening, so the
            // load waits for whatever the browser finishes loading next.
            ReopenIfNeedAllPage();
        }
        else
        {
            Load(url);
        }
    }

    private void Load(string url)
    {
        browser.Load(url);
    }

    public void GoBack()
    {
        if (browser.CanGoBack)
        {
            browser.GoBack();
        }
        else
        {
            Close();
        }
    }

    public void OnClickBack()
    {
        browser.GoBack();
    }

    public void OnClose()
    {
        Close();
    }

    public void ReopenIfNeedAllPage()
    {
        if (pageType == PageType.WhatsNew)
        {
            return;
        }

        // The what's-new page opens only after the close callback fires and then one more frame
        // has passed.
        browser.Close(()=>{
            Observable.NextFrame().Subscribe(_ =>
            {
                OpenAllPage();
            });
        });
    }

    void Update()
    {
        // The cancel button is enabled only while the browser has history to go back through.
        cancelButton.isEnabled = browser.CanGoBack;
    }

    void OnDisable()
    {
        // The isPrepared check stops a disable before preparation from destroying the popup.
        if (isPrepared)
        {
            Destroy(gameObject);
        }
    }

    public void HideBrowser()
    {
        browser.Hide();
    }

    public void ShowBrowser()
    {
        browser.Show();
    }

    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            Close();
        }
    }
}
