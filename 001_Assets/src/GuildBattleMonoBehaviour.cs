/*
 * Base class that gives guild battle components lazy access to the GuildBattleManager singleton,
 * cached on first use, and through it to the UI layer and effect manager.
 */
using UnityEngine;

public class GuildBattleMonoBehaviour : MonoBehaviour {
  private GuildBattleManager guildBattleManager;

  public GuildBattleManager GuildBattleManager {
    get {
      if (guildBattleManager == null) {
        guildBattleManager = SingletonMonoBehaviour<GuildBattleManager>.Instance;
      }
      return guildBattleManager;
    }
  }

  public GuildBattleUILayer UILayer {
    get {
      return GuildBattleManager.UILayer;
    }
  }

  public GuildBattleEffectManager EffectManager {
    get {
      return GuildBattleManager.EffectManager;
    }
  }
}
