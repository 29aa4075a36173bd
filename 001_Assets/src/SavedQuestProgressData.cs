/*
 * Generic base that adds prefs persistence. Subclasses supply FromHash and ToHash. Quest-start
 * parameters are stored under one key and serialized battle state under another, through a
 * CustomTypeBuffer that is reused. The hash constructor calls the virtual FromHash before the
 * derived constructor body runs.
 */
using System.Collections.Generic;
using Photon;

public abstract class SavedQuestProgressData<T> : QuestProgressData
{
    protected abstract void FromHash(Dictionary<string, object> hash);
    protected abstract Dictionary<string, object> ToHash();

    public SavedQuestProgressData()
        : base()
    {
        BattleProgressData = new CustomTypeBuffer();
    }

    public SavedQuestProgressData(Dictionary<string, object> hash)
    {
        BattleProgressData = new CustomTypeBuffer();
        // The buffer is created first because FromHash runs during construction, before any
        // derived constructor body.
        FromHash(hash);
    }

    public CustomTypeBuffer BattleProgressData
    {
        get;
        set;
    }

    public override void LoadBattleProgress(Battle battle)
    {
        var serializedProgress = Singleton<PrefsUtil>.Instance.QuestData.GetObjectValue(PrefsKey.BattleProgressData) as byte[];
        if (serializedProgress == null)
        {
            return;
        }

        // Loads the saved bytes into the buffer and then lets the battle read its state from it.
        BattleProgressData.Copy(serializedProgress);
        battle.DeserializePrefs(BattleProgressData);
    }

    public override void SaveBattleProgress(Battle battle)
    {
        // Clears the buffer before serializing so that bytes from an earlier save do not trail the
        // new data.
        BattleProgressData.Reset();
        battle.SerializePrefs(BattleProgressData);
        var serializedProgress = BattleProgressData.ToArray();
        Singleton<PrefsUtil>.Instance.QuestData.Set(PrefsKey.BattleProgressData, serializedProgress);
        Singleton<PrefsUtil>.Instance.QuestData.Save();
    }

    public override void SaveQuestStartParameter()
    {
        var prefs = Singleton<PrefsUtil>.Instance.QuestData;
        // Removing the battle-progress key too means that starting a quest discards any battle
        // progress already saved.
        prefs.Delete(PrefsKey.QuestProgressData);
        prefs.Delete(PrefsKey.BattleProgressData);

        prefs.Set(PrefsKey.QuestProgressData, ToHash());
        prefs.Save();
    }

    public override bool HasBattleProgressData
    {
        get
        {
            // True only after this instance has saved or loaded progress into its buffer, not
            // merely because prefs hold data.
            return this.BattleProgressData.Length > 0;
        }
    }
}
