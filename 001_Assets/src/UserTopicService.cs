/*
 * Polls the server for new topic messages and announces each completed fetch as a Unit event.
 * StartSubscribe builds a published observable; connecting it starts the loop in
 * StartSubscribeCore. onFirstFetch replays just the first event, even to later subscribers. The
 * loop waits while a story plays, and after each request repeats every FETCH_INTERVAL seconds only
 * while the current controller is null or MyPageController. Otherwise it disposes its resources,
 * which calls StopSubscribe and clears the shared fields.
 */
using System;
using System.Linq;
using UniRx;
using UnityEngine;

/// <summary>
/// ユーザートピックを定期的に取得するサービス
/// </summary>
public class UserTopicService : SingletonMonoBehaviour<UserTopicService>
{
    #region Private
    /// <summary>
    /// Non-null exactly while subscribed; HasSubscribed and StopSubscribe both key off it.
    /// </summary>
    CompositeDisposable eventResources = null;
    IConnectableObservable<UniRx.Unit> onFirstFetch; // 初回のフェッチの受信のObservable
    IConnectableObservable<UniRx.Unit> onFetch; // フェッチの受信のObservable
    #endregion

    #region Public
    public bool HasSubscribed => eventResources != null;
    #endregion

    #region 変数

    /// <summary>
    /// Seconds between fetches, and also the wait before rechecking while a story is playing.
    /// </summary>
    static readonly int FETCH_INTERVAL = 20; // 20秒ごとにコールする

    #endregion

    /// <summary>
    /// ユーザートピックの取得命令
    /// </summary>
    public void StartSubscribe()
    {
        if (HasSubscribed)
        {
            Debug.LogError("Already subscribe user topic.");
            return;
        }

        if (Debug.isDebugBuild) Debug.Log("Start Subscription");
        eventResources = new CompositeDisposable();

        onFetch = Observable.Create<UniRx.Unit>(observer =>
        {
            var d = new CompositeDisposable();
            // Disposing d, when the loop ends or the connection is torn down, calls StopSubscribe,
            // so the service is ready for StartSubscribe again.
            Disposable.Create(StopSubscribe).AddTo(d);
            if (Debug.isDebugBuild) Disposable.Create(() => Debug.Log("Stop Subscription")).AddTo(d);
            StartSubscribeCore(observer, d);
            return d;
        }).Publish();

        // First completes after one event, and PublishLast keeps that event for subscribers that
        // arrive after it fired.
        onFirstFetch = onFetch.First().PublishLast();

        //最初に開始した時以外は最新のtimerと合わない可能性がある
        onFetch.Connect().AddTo(eventResources);
        // Both connections go into eventResources so that StopSubscribe and OnDestroy tear them
        // down together.
        onFirstFetch.Connect().AddTo(eventResources);
    }

    void StartSubscribeCore(IObserver<UniRx.Unit> observer, CompositeDisposable d)
    {
        // Retries after FETCH_INTERVAL seconds instead of fetching, and keeps retrying until no
        // story is playing.
        if (StoryService.Instance.IsPlayingStory)
        {
            //ストーリー観賞中にFetchすると、ストーリーページのトピックがゼロ件で更新される為、delayする
            Observable.Timer(TimeSpan.FromSeconds(FETCH_INTERVAL)).Subscribe(a => StartSubscribeCore(observer, d));
            return;
        }

        //複数のトピックは同時リクエストなので、処理終了はトピックごとに異なる可能性がある。処理終了後の処理は最後のトピックレスポンスまで待つ。
        var request = new API.FetchTopicsRequest {TopicMap = new System.Collections.Generic.Dictionary<string, object>()};

        var userTopicMap = UserService.Instance.UserTopicMap;

        //トピック情報を組み立て
        userTopicMap.Values.Select(userTopic => userTopic.Topic).ForEach(topic =>
        {
            // Each topic id maps to its last message id, or to an empty string when it has none.
            request.TopicMap.Add($"{topic.Id}", topic.LastMessageId ?? string.Empty);
        });

        API.Requester.StartWith(request)
            .Done(res =>
            {
                // リクエストが複数なので、最後にはObserverは存在していない可能性がある。
                var response = res as API.FetchTopicsResponse;

                // トピック情報を保存する
                response.Topics.ForEach(topic =>
                {
                    // Response topics are matched to local ones by Id; topics not in the user's
                    // map are skipped.
                    var userTopic = userTopicMap.Values.FirstOrDefault(u => u.Topic.Id == topic.Id);

                    if (userTopic != null)
                    {
                        userTopic.Topic.ConcatMessageList(topic.Messages.Select(m => new TopicMessage(m)));
                    }
                });

                // Emits only while the loop's resources are undisposed, so nothing is sent after
                // the subscription has stopped.
                if (!d.IsDisposed) observer.OnNext(UniRx.Unit.Default); // NOTE Unitは特に何も入らない使われ方想定
            })
            .Always(() =>
            {
                // 20秒後に再取得するかストップする
                Observable.Timer(TimeSpan.FromSeconds(FETCH_INTERVAL))
                    .Where(_ => !d.IsDisposed)
                    .Subscribe(_ =>
                    {
                        var controllerName = GameKit.LocateService.Instance.CurrentControllerName;

                        // Polling continues only with no controller or on MyPageController. Any
                        // other controller ends the loop through d.Dispose, which in turn runs
                        // StopSubscribe.
                        if (controllerName == null  || controllerName == "MyPageController")
                        {
                            StartSubscribeCore(observer, d);
                            return;
                        }

                        d.Dispose();
                    });
            });
    }

    /// <summary>
    /// Does nothing when not subscribed. Nulling the fields afterwards lets HasSubscribed go false,
    /// so StartSubscribe can run again.
    /// </summary>
    public void StopSubscribe()
    {
        if (eventResources != null)
        {
            eventResources.Dispose();
            eventResources = null;

            onFetch = null;
            onFirstFetch = null;
        }
    }

    #region 購読用メソッド

    /// <summary>
    /// These fields are null before StartSubscribe and after StopSubscribe, so call these only
    /// while HasSubscribed is true.
    /// </summary>
    public IObservable<UniRx.Unit> OnFetchAsObservable() => onFetch.AsObservable();

    public IObservable<UniRx.Unit> OnFirstFetchAsObservable() => onFirstFetch.AsObservable();

    #endregion

    /// <summary>
    /// Disposes without nulling the fields, because the object is being destroyed.
    /// </summary>
    void OnDestroy()
    {
        if (eventResources != null) eventResources.Dispose();
    }
}
