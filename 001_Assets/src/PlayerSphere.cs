/*
 * Gives a per-player view of the battle's spheres. It holds the owning store and player, keeps the
 * subset of spheres whose PlayerIndex matches this player, reports whether that subset is full
 * with nothing locked, and offers a lazily created notification stream. SphereStore refreshes the
 * subset through UpdateList and fires NotifyUpdateSphereList after changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;

public class PlayerSphere
{
    #region Constructors

    public PlayerSphere(SphereStore store, BattlePlayer player)
    {
        SphereStore = store;
        Player = player;
        SphereList = new List<Sphere>(SphereRegulation.SPHERE_COUNT_MAX);
    }

    #endregion

    #region Public Properties

    public SphereStore SphereStore
    {
        get;
        private set;
    }

    public BattlePlayer Player
    {
        get;
        private set;
    }

    public List<Sphere> SphereList
    {
        get;
        private set;
    }

    public int PlayerIndex
    {
        get
        {
            return Player.playerIndex;
        }
    }

    #endregion

    #region Update

    public void UpdateList(List<Sphere> sphereList)
    {
        // Replaces the list with a new filtered list rather than changing it in place, so a caller
        // holding the old list does not see later updates.
        SphereList = sphereList.Where(s => { return s.PlayerIndex == PlayerIndex; }).ToList();
    }

    #endregion

    #region In Battle Method

    /// <summary>
    /// プレイヤー（キャラ）毎の球体コストが満タンか.
    /// </summary>
    public bool IsMaxCost()
    {
        // Full means the list has reached the maximum count and no sphere is locked; a full list
        // with one locked sphere returns false.
        var sl = SphereList;
        if (sl.Count < SphereRegulation.SPHERE_COUNT_MAX)
        {
            return false;
        }

        if (sl.Any(x => x.IsLock))
        {
            return false;
        }

        return true;
    }

    #endregion

    #region Event

    Subject<UniRx.Unit> onUpdateSphereList;

    public IObservable<UniRx.Unit> OnUpdateSphereListAsObservable()
    {
        // The subject is created on the first subscription, so every subscriber shares the same
        // stream.
        if (onUpdateSphereList == null) onUpdateSphereList = new Subject<UniRx.Unit>();
        return onUpdateSphereList.AsObservable();
    }

    /// <summary>
    /// OnUpdateSphereList
    /// 球体一覧更新時に通知を飛ばす
    /// </summary>
    public void NotifyUpdateSphereList()
    {
        // With no subscriber yet, the subject does not exist and the notification is dropped.
        if (onUpdateSphereList == null)
        {
            return;
        }
        onUpdateSphereList.OnNext(UniRx.Unit.Default);
    }

    #endregion
}
