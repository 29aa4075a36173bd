/*
 * Base component that gives battle scripts short access to the BattleManager singleton and its
 * subsystems. The manager is looked up once on first use and cached, and every other property
 * reads through it on each access. IsPrepared becomes true once the manager holds a Battle.
 */
using UnityEngine;

public class BattleMonoBehaviour : MonoBehaviour {
  private BattleManager battleManager;
  private HeadQuarter server;
  public Battle Battle => BattleManager.Battle;

  /// <summary>
  /// Lazy cache: the singleton is looked up only while the field is null, and the result is stored
  /// for later calls.
  /// </summary>
  public BattleManager BattleManager => this.battleManager ?? (this.battleManager = SingletonMonoBehaviour<BattleManager>.Instance);

  public TurnManager TurnManager => BattleManager.TurnManager;
  public WaveManager WaveManager => BattleManager.WaveManager;

  public UnitManager UnitManager => BattleManager.UnitManager;
  public SphereManager SphereManager => BattleManager.SphereManager;
  public BattleTargetManager TargetManager => BattleManager.TargetManager;
  public StatusPopupManager StatusPopupManager => this.BattleManager.StatusPopupManager;
  public HeadQuarter Server => BattleManager.Server;
  /// <summary>
  /// Returns the same object as Server, since both read BattleManager.Server.
  /// </summary>
  public HeadQuarter HeadQuarter => this.BattleManager.Server;
  public ComboManager ComboManager => BattleManager.ComboManager;
  public BattleGameLayer GameLayer => BattleManager.GameLayer;
  public BattleUILayer UILayer => BattleManager.UILayer;

  public bool IsPrepared => this.BattleManager.Battle != null;
}
