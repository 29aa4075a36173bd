using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

public class InformationBrowser : BrowserEngine
{

    [SerializeField]
    private Transform loading;
    public InformationPopup RootPopup { get; set; }
    public Action onFinishedLoading;

    protected override void OnReceivedMessage(string command, Dictionary<string, string> parameters)
    {
        Command com = CommandFactory.Create(command, parameters, RootPopup);
        if (com != null)
        {
            com.Execute();
        }
    }

    protected override bool OnWebViewShouldClose(UniWebView webView)
    {
        RootPopup.GoBack();
        return false;
    }

    protected override void OnStartedLoading()
    {
        loading.gameObject.SetActive(true);
    }
    protected override void OnFinishedLoading()
    {
        loading.gameObject.SetActive(false);
        if (onFinishedLoading != null)
        {
            onFinishedLoading();
            onFinishedLoading = null;
        }
    }

    protected class CommandFactory
    {
        public static Command Create(string command, Dictionary<string, string> parameters, InformationPopup popup)
        {
            switch (command)
            {
                case "gacha":
                    return new GachaCommand(parameters, popup);
                case "event":
                    return new EventCommand(parameters, popup);
                case "link":
                    return new LinkCommand(parameters, popup);
                case "store":
                    return new StoreCommand(parameters, popup);
                default:
                    return null;
            }
        }
    }

    protected class GachaCommand : Command
    {
        private int uiId = 2;
        public GachaCommand(Dictionary<string, string> parameters, InformationPopup popup) : base(parameters, popup) {
            var parameterUiId = string.Empty;
            if (parameters.TryGetValue("ui_id", out parameterUiId))
            {
                try
                {
                    uiId = int.Parse(parameterUiId);
                }
                catch (Exception)
                {
                }
            }
        }

        public override void Execute()
        {
            var callCategoryPage = Page.manager.ShowCallCategoryPage();
            Page.GoToRootPage(callCategoryPage).Subscribe(_ =>
            {
                callCategoryPage.Prepare(uiId, -1);
                popup.Close();
            });
        }
    }

    protected class EventCommand : Command
    {
        private int uiId = 1;
        public EventCommand(Dictionary<string, string> parameters, InformationPopup popup) : base(parameters, popup)
        {
            var parameterUiId = string.Empty;
            if (parameters.TryGetValue("ui_id", out parameterUiId))
            {
                try
                {
                    uiId = int.Parse(parameterUiId);
                }
                catch (Exception)
                {
                }
            }
        }

        public override void Execute()
        {
            var events = SingletonMonoBehaviour<UserService>.Instance.EventMap.Where(e => e.Value.EventId == uiId);
            if (events.Count() > 0)
            {
                var eventContext = events.First().Value;
                if (eventContext != null && eventContext.HomeBannerEnable)
                {
                    Page.manager.CreateEventQuest(eventContext);
                    popup.Close();
                }
            }
        }
    }

    protected class LinkCommand : Command
    {
        private string url;
        private string name;
        public LinkCommand(Dictionary<string, string> parameters, InformationPopup popup) : base(parameters, popup)
        {
            var parameterValue = string.Empty;
            if (parameters.TryGetValue("url", out parameterValue))
            {
                url = parameterValue;
            }
            if (parameters.TryGetValue("name", out parameterValue))
            {
                name = parameterValue;
            }
        }

        public override void Execute()
        {
            popup.HideBrowser();
            var message = string.Empty;
            if (!string.IsNullOrEmpty(name))
            {
                message = string.Format("ブラウザで{0}を開きます。よろしいですか？", name);
            }
            else
            {
                message = "ブラウザを開きます。よろしいですか？";
            }

            Popup.Instance.Confirm(message)
                .Done(() =>
                {
                    Application.OpenURL(url);
                    popup.Close();
                })
                .Always(() =>
                {
                    popup.ShowBrowser();
                });
        }
    }

    protected class StoreCommand : Command
    {
        private string ios;
        private string android;
        private string name;
        public StoreCommand(Dictionary<string, string> parameters, InformationPopup popup) : base(parameters, popup)
        {
            var parameterValue = string.Empty;
            if (parameters.TryGetValue("ios", out parameterValue))
            {
                ios = parameterValue;
            }
            if (parameters.TryGetValue("android", out parameterValue))
            {
                android = parameterValue;
            }
            if (parameters.TryGetValue("name", out parameterValue))
            {
                name = parameterValue;
            }
        }

        public override void Execute()
        {
            popup.HideBrowser();

#if UNITY_ANDROID
            if (string.IsNullOrEmpty(android))
            {
                Popup.Instance.Message("このアプリはiOS専用です")
                    .Done(() =>
                    {
                        popup.ShowBrowser();
                    });
                return;
            }

            var message = string.Empty;
            if (!string.IsNullOrEmpty(name))
            {
                message = string.Format("ストアで{0}を開きます。よろしいですか？", name);
            }
            else
            {
                message = "ストアを開きます。よろしいですか？";
            }
            
            Popup.Instance.Confirm(message)
                .Done(() =>
                {
                    Application.OpenURL(android);
                    popup.Close();
                })
                .Always(() =>
                {
                    popup.ShowBrowser();
                });
#else
            if (string.IsNullOrEmpty(ios))
            {
                Popup.Instance.Message("このアプリはAndroid専用です")
                    .Done(() =>
                    {
                        popup.ShowBrowser();
                    });
                return;
            }

            var message = string.Empty;
            if (!string.IsNullOrEmpty(name))
            {
                message = string.Format("ストアで{0}を開きます。よろしいですか？", name);
            }
            else
            {
                message = "ストアを開きます。よろしいですか？";
            }
            Popup.Instance.Confirm(message)
                .Done(() =>
                {
                    Application.OpenURL(ios);
                    popup.Close();
                })
                .Always(() =>
                {
                    popup.ShowBrowser();
                });
#endif
        }
    }


    protected abstract class Command
    {
        protected InformationPopup popup;
        public abstract void Execute();

        public Command(Dictionary<string, string> parameters, InformationPopup popup)
        {
            this.popup = popup;
        }
    }
}
