/*
 * Holds the sphere state for the whole battle. It keeps one PlayerSphere per player, a flat list
 * of all spheres, a generator chosen by solo or multi play, and a running sphere id counter.
 * Prepare must run after the battle's player list exists and before the other methods, because it
 * creates the lists. Two methods keep the lists in step: UpdateSphereList flattens the per-player
 * lists into SphereList, and UpdatePlayerList filters SphereList back out to each player.
 * Snapshots and prefs replace SphereList and then hand it out to the players.
 */
using System.Collections.Generic;
using System.Linq;
using UniRx;

public class SphereStore : BattleStoreBase
{
    public SphereStore(Battle battle)
        : base(battle)
    {
        // Sphere ids start at 1.
        GenerateId = 1;

        if (Battle.IsMulti)
        {
            Generator = new MultiSphereGenerator(battle);
        }
        else
        {
            Generator = new SoloSphereGenerator(battle);
        }
    }

    public int GenerateId
    {
        get;
        private set;
    }

    public SphereGenerator Generator
    {
        get;
        private set;
    }

    public List<PlayerSphere> PlayerSphereList
    {
        get;
        private set;
    }

    public PlayerSphere Local
    {
        get;
        private set;
    }

    public List<Sphere> SphereList
    {
        get;
        private set;
    }

    public void Prepare()
    {
        int capacity = Battle.PlayerCount * SphereRegulation.SPHERE_COUNT_MAX;
        SphereList = new List<Sphere>(capacity);

        PlayerSphereList = new List<PlayerSphere>(Battle.PlayerCount);
        foreach (var player in Battle.PlayerList)
        {
            PlayerSphereList.Add(new PlayerSphere(this, player));
        }

        // The local player's index is used as a position in PlayerSphereList, so the battle's
        // PlayerList order must match player indices.
        int index = Battle.LocalPlayer.playerIndex;
        Local = PlayerSphereList[index];
    }

    /// <summary>
    /// 球体IDを生成する
    /// </summary>
    public int GenerateSphereId()
    {
        // Post-increment returns the current id and then advances it; the first call returns 1.
        return GenerateId++;
    }

    /// <summary>
    /// Each player receives the full increaseCost. The slots are walked in order, and AddCost
    /// returns the amount left over. For example, with cost 3, a ready first sphere is skipped, a
    /// second sphere takes 2 and returns 1, and a newly generated third sphere takes the last 1.
    /// </summary>
    public void IncreaseSphereCost(BattleSnapshot snapshot, int increaseCost)
    {
        foreach (var ps in PlayerSphereList)
        {
            var sphereList = ps.SphereList;
            int sphereCount = sphereList.Count;
            int cost = increaseCost;

            for (int i = 0; i < SphereRegulation.SPHERE_COUNT_MAX; i++)
            {
                if (cost <= 0)
                {
                    break;
                }

                Sphere sphere = null;
                if (i < sphereCount)
                {
                    sphere = sphereList[i];
                }
                else
                {
                    // Missing slots up to the maximum are created on demand and appended straight
                    // to that player's list.
                    sphere = Generator.Put(ps.PlayerIndex);
                    sphereList.Add(sphere);
                }

                // A ready sphere absorbs no cost, but it still uses up one of the slots.
                if (sphere.IsReady)
                {
                    continue;
                }

                cost = sphere.AddCost(cost);
            }
        }

        // Flattens again so that SphereList includes any spheres just generated.
        UpdateSphereList();
    }

    public bool IsMaxCost()
    {
        // All returns true for an empty player list.
        return PlayerSphereList.All(ps => { return ps.IsMaxCost(); });
    }

    public void UpdateSphereList()
    {
        SphereList = PlayerSphereList.SelectMany(ps => { return ps.SphereList; }).ToList();
    }

    public void UpdatePlayerList()
    {
        foreach (var ps in PlayerSphereList)
        {
            ps.UpdateList(SphereList);
        }
    }

    public void NotifyUpdatePlayerSpheres()
    {
        foreach (var ps in PlayerSphereList)
        {
            ps.NotifyUpdateSphereList();
        }
    }

    public void RegisterSnapshot(BattleSnapshot snapshot)
    {
        snapshot.UpdateSphereList(SphereList);
    }

    public void ApplySnapshot(BattleSnapshot snapshot)
    {
        if (snapshot.SphereList == null)
        {
            return;
        }
        // The same list reference means nothing has changed, so the player lists are not rebuilt
        // and no notifications are sent.
        if (snapshot.SphereList == SphereList)
        {
            return;
        }
        SphereList = snapshot.SphereList;

        UpdatePlayerList();
        NotifyUpdatePlayerSpheres();
    }

    #region Prefs

    /// <summary>
    /// Writes the id counter and then the list; DeserializePrefs must read them back in that order.
    /// </summary>
    public void SerializePrefs(Photon.CustomTypeBuffer buffer)
    {
        buffer.WriteInt(GenerateId);
        buffer.WriteCustomTypeList<Sphere>(SphereList);
    }

    public void DeserializePrefs(Photon.CustomTypeBuffer buffer)
    {
        GenerateId = buffer.ReadInt();
        SphereList = buffer.ReadCustomTypeList<Sphere>(SphereList);

        // Rebuilds the per-player lists from the restored list without sending update
        // notifications.
        UpdatePlayerList();
    }

    #endregion
}
