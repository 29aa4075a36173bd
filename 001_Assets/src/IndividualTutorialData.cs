/*
 * Tracks which one-off tutorials the player has finished, as a string-keyed bool map saved through
 * PrefsUtil under one prefs key. Each HashKey is turned into its integer text, and IsAchieved and
 * AchieveIndividualTutorial both read that stored map, falling back to DEFAULT_MAP (every entry
 * false) when nothing is saved yet. CheckPrefsAndShowStill ties them together: for an unfinished
 * tutorial it fetches message text, shows it, and only then records completion.
 */
using System.Collections.Generic;

using UniRx;

public class IndividualTutorialData {
  
  /// <summary>
  /// チュートリアル達成の確認用のハッシュテーブルのkey名
  /// </summary>
  private static string INDIVIDUAL_TUTORIAL_KEY = "IndividualTutorialData";

  /// <summary>
  /// Stored keys are these integer values, not the names, so renumbering or reordering members
  /// would point saved progress at other tutorials; RealmTutorial3 is 12 because numbering
  /// continues from UnitTutorial7 at 11.
  /// </summary>
  public enum HashKey {
    LogTutorial = 1,
    RealmTutorial1,
    RealmTutorial2,
    RoomTutorial,
    UnitTutorial1,
    UnitTutorial2,
    UnitTutorial3,
    UnitTutorial4,
    UnitTutorial5,
    UnitTutorial6,
    UnitTutorial7,
    RealmTutorial3,
    RealmTutorial4,
    RealmTutorial5,
    RealmTutorial6,
    RealmTutorial7,
    RealmTutorial8,
    UnitTutorial8,
    RegaliaTutorial1,
    RegaliaTutorial2,
    RegaliaTutorial3,
  }

  static Dictionary<string, bool> DEFAULT_MAP = new Dictionary<string, bool>() {
    {GetStringNumber(HashKey.LogTutorial), false},
    {GetStringNumber(HashKey.RealmTutorial1), false},
    {GetStringNumber(HashKey.RealmTutorial2), false},
    {GetStringNumber(HashKey.RoomTutorial), false},
    {GetStringNumber(HashKey.UnitTutorial1), false},
    {GetStringNumber(HashKey.UnitTutorial2), false},
    {GetStringNumber(HashKey.UnitTutorial3), false},
    {GetStringNumber(HashKey.UnitTutorial4), false},
    {GetStringNumber(HashKey.UnitTutorial5), false},
    {GetStringNumber(HashKey.UnitTutorial6), false},
    {GetStringNumber(HashKey.UnitTutorial7), false},

    {GetStringNumber(HashKey.RealmTutorial3), false},
    {GetStringNumber(HashKey.RealmTutorial4), false},
    {GetStringNumber(HashKey.RealmTutorial5), false},
    {GetStringNumber(HashKey.RealmTutorial6), false},
    {GetStringNumber(HashKey.RealmTutorial7), false},
    {GetStringNumber(HashKey.RealmTutorial8), false},
    {GetStringNumber(HashKey.UnitTutorial8), false},

    {GetStringNumber(HashKey.RegaliaTutorial1), false},
    {GetStringNumber(HashKey.RegaliaTutorial2), false},
    {GetStringNumber(HashKey.RegaliaTutorial3), false},
  };

  public static string GetStringNumber(HashKey hashKey){
    return ((int)hashKey).ToString();
  }

  public static bool IsAchieved(HashKey hashKey){
    string key = GetStringNumber(hashKey);
    var map = Singleton<PrefsUtil>.Instance.GetDictionary<bool>(INDIVIDUAL_TUTORIAL_KEY) ?? DEFAULT_MAP;
    // A key absent from the saved map reads as not achieved, so a tutorial added later starts
    // false without touching old data.
    return map.ContainsKey(key) && map[key];
  }

  public static void AchieveIndividualTutorial(HashKey hashKey) {
    string key = GetStringNumber(hashKey);
    var map = Singleton<PrefsUtil>.Instance.GetDictionary<bool>(INDIVIDUAL_TUTORIAL_KEY) ?? DEFAULT_MAP;
    // The whole map, flags for the other tutorials included, is written back under the single key
    // before Save is called.
    map[key] = true;
    Singleton<PrefsUtil>.Instance.Set<bool>(INDIVIDUAL_TUTORIAL_KEY, map);
    Singleton<PrefsUtil>.Instance.Save();
  }

  public static string StillPath(HashKey hashKey){
    // The enum name, not its number, builds the path: RoomTutorial gives
    // Sprites/Background/Tutorial/RoomTutorial.
    return string.Format("Sprites/Background/Tutorial/{0}", hashKey.ToString());
  }

  public static void CheckPrefsAndShowStill(HashKey hashKey, TutorialMessageId tutorialMessageId){
    if(!IsAchieved(hashKey)){
      var request = new API.FetchSimpleMessageParagraphRequest();
      request.ScenarioId = (int)tutorialMessageId;

      API.Requester.StartWith(request)
        .Done(res => {
          SingletonMonoBehaviour<TutorialService>.Instance.Prepare(res as API.FetchSimpleMessageParagraphResponse);
          var observable = SingletonMonoBehaviour<TutorialService>.Instance.ShowMessageWindow(tutorialMessageId, MessageWindowPosition.Top);
          // Completion is recorded only when the message window's observable emits; if the request
          // fails, Done never runs and the tutorial stays unachieved, so a later call offers it
          // again.
          observable.Subscribe(_ => {
            AchieveIndividualTutorial(hashKey);
          });
        });
    }
  }
}
