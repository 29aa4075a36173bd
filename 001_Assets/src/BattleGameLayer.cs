using UnityEngine;

/// <summary>
/// バトル中のゲームレイヤー（キャラクター、エフェクト、ゲージなど）.
/// </summary>
public class BattleGameLayer : BattleLayer
{
    // 変数 ==============
    [SerializeField] Transform heroRootTransform = null;
    [SerializeField] Transform monsterRootTransform = null;
    [SerializeField] Transform effectRootTransform = null;
    [SerializeField] Transform targetRootTransform = null;
    [SerializeField] public Transform gaugeRootTransform = null;
    [SerializeField] BattleFader backFader = null;
    [SerializeField] BattleFader unitFader = null;


    // プロパティ ===============
    public Transform HeroRootTransform
    {
        get{ return this.heroRootTransform; }
    }

    public Transform MonsterRootTransform
    {
        get{ return this.monsterRootTransform; }
    }

    public Transform EffectRootTransform
    {
        get{ return this.effectRootTransform; }
    }

    public Transform TargetRootTransform
    {
        get{ return this.targetRootTransform; }
    }

    public BattleFader BackFader
    {
        get{ return this.backFader; }
    }

    public BattleFader UnitFader
    {
        get{ return this.unitFader; }
    }
}
