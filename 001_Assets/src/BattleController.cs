using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UniRx;

/// <summary>
/// クエストのバトル画面のコントローラ.
/// パラメータの QuestProgressData からバトルを作り、BattleManager に渡す.
/// </summary>
public class BattleController : AppController
{
    private QuestProgressData questProgressData;

    public override void OnLSWillResume(object parameterObject, Action<bool> completion)
    {
        var parameter = (Dictionary<string, object>)parameterObject;
        questProgressData = (QuestProgressData)parameter[QuestStartKey.QuestProgressData];

        SingletonMonoBehaviour<PerformanceService>.Instance.WasteEnergy(this);

        var resourceService = SingletonMonoBehaviour<ResourceService>.Instance;
        resourceService.AddLoadLevel(ResourceLoadLevel.Battle);
        resourceService.WillFetch(questProgressData.Stage.AssetBundlePaths.ToList(), 0);
        resourceService.WillFetch(questProgressData.Configuration.AssetBundlePaths, 0);
        SceneManager.LoadScene("Battle", LoadSceneMode.Additive);
        resourceService.Fetch().Done(() => Observable.NextFrame().Subscribe(_ => completion.Invoke(true)));
    }

    public override void OnLSResume()
    {
        SingletonMonoBehaviour<BackgroundManager>.Instance.Hide(false);
        ShowRootView();

        var battle = new Battle(questProgressData);
        GameObject.Find("Battle/BattleManager").GetComponent<BattleManager>().PrepareBattle(battle);
    }

    public override void OnLSStop()
    {
        HideRootView();
        Popup.Clear();
        SingletonMonoBehaviour<BattleManager>.Instance.Teardown();
    }

    public override void OnLSDestroy()
    {
        var battleRoot = SingletonMonoBehaviour<BattleManager>.Instance.transform.parent.gameObject;
        battleRoot.SetActive(false);
        Destroy(battleRoot);
        SceneManager.UnloadScene("Battle");
    }
}
