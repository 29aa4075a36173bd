/*
 * Runs the my-page screen's lifecycle and hands control on to the battle, story, gacha and
 * guild-battle controllers. OnLSWillResume stores the incoming parameter dictionary, registers the
 * load level, requests master data and starts the campaign subscription, then reports completion.
 * OnLSResume shows the root view, finds the scene's MyPageManager and passes it those parameters,
 * so it relies on OnLSWillResume having run first. OnLSStop undoes that setup. The Switch methods
 * each start a controller switch and unload scenes. GetParamType reads the paramType entry that
 * callers put in the parameter dictionary.
 */
using System;
using System.Collections.Generic;
using API;
using UnityEngine.SceneManagement;

public class MyPageController : AppController
{
    /// <summary>
    /// Dictionary key under which callers store a ParamType value, and which GetParamType reads.
    /// </summary>
    public const string ParamTypeKey = "paramType";

    /// <summary>
    /// GetParamType casts the stored int straight to this enum, so each member's explicit number is
    /// what callers must store under ParamTypeKey.
    /// </summary>
    public enum ParamType
    {
        None			   = 0,
        BattleResult	   = 1,
        GachaResult		   = 2,
        ToGuildPage		   = 3,
		ToShopPage		   = 4,
		GuildBattleResult  = 5,
		GachaTicketResult  = 6,
    }

    /// <summary>
    /// Written in OnLSWillResume and read in OnLSResume, carrying the parameters between the two
    /// calls.
    /// </summary>
    private Dictionary<string, object> parameters;
    /// <summary>
    /// Found in OnLSResume and set back to null in OnLSStop, which is why OnLSStop checks it before
    /// calling Teardown.
    /// </summary>
    private MyPageManager manager;

    public override void OnLSWillResume(object parameterObject, Action<bool> completion)
    {
        PerformanceService.Instance.WasteEnergy(this);

        if (parameterObject == null)
        {
            // An empty dictionary means parameters is never null when OnLSResume passes it on.
            parameters = new Dictionary<string, object>(0);
        }
        else
        {
            // Any non-null argument must be a Dictionary<string, object>, or this cast throws
            // InvalidCastException.
            parameters = (Dictionary<string, object>)parameterObject;
        }

        ResourceService.Instance.AddLoadLevel(ResourceLoadLevel.MyPage);

        ResourceService.Instance.WillFetchMaster();

        // completion(true) is reported only from the subscription's Always callback, and the
        // loading screen is hidden right after it.
        CampaignService.Instance.StartSubscribe().Always(() =>
        {
            completion(true);

            LoadingManager.Instance.Hide();
        });
    }

    public override void OnLSResume()
    {
        ShowRootView();

        manager = UnityEngine.GameObject.Find("Game").GetComponent<MyPageManager>();

        manager.Prepare(parameters);
    }

    public override void OnLSStop()
    {
        // Nulling the field after Teardown makes a repeated OnLSStop skip it.
        if (manager != null)
        {
            manager.Teardown();
            manager = null;
        }

        // Stops the subscription that OnLSWillResume started.
        CampaignService.Instance.StopSubscribe();

        HideRootView();

        Popup.Clear();

        BackKeyService.Instance.Clear();
    }

    public override void OnLSDestroy()
    {
    }

    public override string MaintenanceLayer { get { return "UI Root/L5"; } }

    public void SwitchBattle(Dictionary<string, object> parameter)
    {
        // The parameter must contain a QuestProgressData under this key; the indexer throws
        // KeyNotFoundException otherwise.
        var questData = (QuestProgressData)parameter["QuestProgressData"];

        string controller;

        // A quest with Story data goes to StoryController, and any other quest goes to
        // BattleController.
        if (questData.Story != null)
            controller = "StoryController";
        else
            controller = "BattleController";

        // Unlike SwitchGacha and SwitchGuildBattle, this method unloads its scenes before the
        // switch, not inside the completion callback.
        SceneManager.UnloadScene("MyPage");
        SceneManager.UnloadScene("Regist");

        CampaignService.Instance.StopSubscribe();

        AppController.SwitchController(
                        controller,
                        parameter,
                        (_) =>
                            {
                                // 背景削除
                                BackgroundManager.Instance.Hide(false);

                                LoadingManager.Instance.Hide();

                                Page.Initalize();
                            }
                        );
    }

    public void SwitchGacha(GachaParameter parameter)
    {
        AppController.SwitchController(
                        "GachaController",
                        parameter,
                        (_) =>
                            {
                                InvisibleOverlay.Instance.Hide();
                                LoadingManager.Instance.Hide();

                                Page.Initalize();

                                SceneManager.UnloadScene("MyPage");
                            }
                        );
    }

    public void SwitchGuildBattle(UnityEngine.Object parameter)
    {
        // Only this switch shows the loading screen itself, and its completion callback does not
        // hide it.
        LoadingManager.Instance.Show(LoadingType.Scene);

        AppController.SwitchController(
                        "GuildBattleController",
                        parameter,
                        (_) =>
                            {
                                Page.Initalize();

                                SceneManager.UnloadScene("MyPage");
                            }
                        );
    }

    /// <summary>
    /// Returns None for a null dictionary or a missing key. Otherwise the stored value is unboxed
    /// as int, so storing 2 yields GachaResult, while a boxed long or a string throws
    /// InvalidCastException.
    /// </summary>
    public static ParamType GetParamType(Dictionary<string, object> parameters)
    {
        if (parameters == null)
            return ParamType.None;

        object value = null;
        if (!parameters.TryGetValue(ParamTypeKey, out value))
            return ParamType.None;

        return (ParamType)(int)value;
    }
}
