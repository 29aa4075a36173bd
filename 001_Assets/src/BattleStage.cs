/*
 * Resolves a battle stage's name and asset paths (background, mask, battle BGM and boss BGM). They
 * come either from a server stage response or, when that response is null, from the user's quest
 * and stage master data keyed by quest id. The three-argument constructor first chains to the
 * one-argument constructor, which returns at once on null, so its own fallback body only runs in
 * that case. Both routes end in InitializeAssetBundlePaths, which turns the four asset paths into
 * a de-duplicated list of asset bundle paths for preloading. The sprite loaders then read the
 * stored paths through the resource service.
 */
using UnityEngine;
using System.Linq;

public class BattleStage
{
    #region Constructors

    /// <summary>
    /// Fever mode is used only in the fallback path, where it becomes a suffix of the background
    /// name; for example, background id 12 with a mode whose value is 1 gives
    /// "Sprites/Background/Battle/12_1".
    /// </summary>
    public BattleStage(API.BattleStageResponse response, int questId, Fever.Mode feverMode)
        : this (response)
    {
        if (response == null)
        {
            // Both lookups use the dictionary indexer, so an unknown quest id or stage id throws
            // KeyNotFoundException instead of leaving UserStage null.
            var quest = SingletonMonoBehaviour<UserService>.Instance.QuestMap[questId];
            UserStage = SingletonMonoBehaviour<UserService>.Instance.StageMap[quest.StageId];

            StageName = UserStage.Master.Name;
            BackgroundAssetPath = GetBackgroundAssetPath(UserStage.Master.BattleBgId, feverMode);
            MaskAssetPath = GetMaskAssetPath(UserStage.Master.MaskId);
            BattleBgmAssetPath = StageAssetPath.BattleBgmPath(UserStage.Master.BattleBgm);
            BossBgmAssetPath = StageAssetPath.BossBgmPath(UserStage.Master.BossBgm);

            InitializeAssetBundlePaths();
        }
    }

    // API から渡されたレスポンスを使って作る場合
    public BattleStage(API.BattleStageResponse response)
    {
        // A null response leaves every property null; the three-argument constructor depends on
        // this early return to fill them in itself.
        if (response == null)
        {
            return;
        }

        // A response without a stage name gets the fixed guild-battle label, and UserStage stays
        // null.
        if (response.StageName == null)
        {
            StageName = "ギルドバトル";
        }
        else
        {
            StageName = response.StageName;

            // The ContainsKey guard leaves UserStage null for a stage id the user service does not
            // know, unlike the fallback path, which indexes directly.
            if (SingletonMonoBehaviour<UserService>.Instance.StageMap.ContainsKey(response.StageId))
            {
                UserStage = SingletonMonoBehaviour<UserService>.Instance.StageMap[response.StageId];
            }
        }

        // The response path uses the background name as sent, with no fever-mode suffix.
        BackgroundAssetPath = GetBackgroundAssetPath(response.BattleBg);
        MaskAssetPath = GetMaskAssetPath(response.MaskId);
        BattleBgmAssetPath = StageAssetPath.BattleBgmPath(response.BattleBgm);
        BossBgmAssetPath = StageAssetPath.BossBgmPath(response.BossBgm);

        InitializeAssetBundlePaths();
    }

    #endregion

    #region Public Properties

    public string StageName
    {
        get;
        private set;
    }

    public Stage UserStage 
    {
        get;
        private set;
    }

    public string BackgroundAssetPath
    {
        get;
        private set;
    }

    public string MaskAssetPath
    {
        get;
        private set;
    }

    public string BattleBgmAssetPath
    {
        get;
        private set;
    }

    public string BossBgmAssetPath
    {
        get;
        private set;
    }

    public string[] AssetBundlePaths
    {
        get;
        private set;
    }

    #endregion

    /// <summary>
    /// Must run after all four asset paths are set, because it reads them to build the bundle list.
    /// </summary>
    void InitializeAssetBundlePaths()
    {
        ResourceService resourceService = SingletonMonoBehaviour<ResourceService>.Instance;
        string[] paths = new string[]
        {
            resourceService.GetAssetBundlePath<Texture2D>(BackgroundAssetPath),
            resourceService.GetAssetBundlePath<Texture2D>(MaskAssetPath),
            resourceService.GetAssetBundlePath<AudioClip>(BattleBgmAssetPath),
            resourceService.GetAssetBundlePath<AudioClip>(BossBgmAssetPath),
        };

        // Drops paths for which IsPresent is false, and Distinct keeps only the first of any
        // repeats in the original order, so two assets in the same bundle produce a single entry.
        AssetBundlePaths = paths.Where(path => path.IsPresent()).Distinct().ToArray();
    }
    
    #region Asset Load

    public Sprite LoadBackgroundSprite()
    {
        return SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite(BackgroundAssetPath);
    }

    public Sprite LoadMaskSprite()
    {
        return SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite(MaskAssetPath);
    }

    #endregion

    #region Utility

    public static string GetBackgroundAssetPath(string backgroundName)
    {
        return string.Format("Sprites/Background/Battle/{0}", backgroundName);
    }

    public static string GetBackgroundAssetPath(int backgroundId, Fever.Mode feverMode)
    {
        return GetBackgroundAssetPath(string.Format("{0}_{1}", backgroundId, (int)feverMode));
    }

    /// <summary>
    /// For example, mask id 3 gives "Sprites/Battle/Mask/BG3".
    /// </summary>
    public static string GetMaskAssetPath(int maskId)
    {
        return string.Format("Sprites/Battle/Mask/BG{0}", maskId);
    }

    #endregion
}
