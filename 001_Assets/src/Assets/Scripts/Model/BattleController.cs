using System;
using System.Collections.Generic;
using System.Linq;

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
        resourceService.Fetch().Done(() => completion.Invoke(true));
    }

    public override void OnLSResume()
    {
        SingletonMonoBehaviour<BackgroundManager>.Instance.Hide(false);
        ShowRootView();

        var battle = new Battle(questProgressData);
        SingletonMonoBehaviour<BattleManager>.Instance.PrepareBattle(battle);
    }

    public override void OnLSStop()
    {
        HideRootView();
        Popup.Clear();
        SingletonMonoBehaviour<BattleManager>.Instance.Teardown();
    }

    public override void OnLSDestroy()
    {
    }
}
