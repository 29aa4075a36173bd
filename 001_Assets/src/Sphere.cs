/*
 * Holds one sphere: a template, an id, a cost that charges up to a maximum, and a strength. Its
 * state is Ready once cost reaches the maximum and Lock otherwise. It builds an activate command
 * whose damage the template computes. For Photon it serializes to a CustomTypeBuffer as an int id
 * followed by five shorts.
 */
using ExitGames.Client.Photon;
using Photon;
using UnityEngine;

public class Sphere : ICustomType
{
    static readonly int MAGIC_ATTACK_DAMAGE = 300;
    /// <summary>
    /// Shared instance with id 0, so IsBlank is true for it.
    /// </summary>
    public static readonly Sphere Blank = new Sphere();

    public Sphere()
        :this(0, 0, SphereTemplate.Blank, 0, 0)
    {
    }

    public Sphere(int id, int playerIndex, SphereTemplate template, int maxCost, int strength)
    {
        Id = id;
        PlayerIndex = playerIndex;
        Template = template;
        Cost = 0;
        MaxCost = maxCost;
        Strength = strength;
        Initialize();
    }

    #region パラメータ

    public SphereTemplate Template { get; set; }
    public int Id { get; set; }
    public int Cost { get; set; }
    public int MaxCost { get; set; }
    public int Strength { get; set; }
    public int PlayerIndex { get; set; }
    public SphereState State { get; private set; }

    public SphereType Type { get { return Template.type; } }
    public bool IsBlank { get { return Id == 0; } }

    #endregion

    public Sphere Clone()
    {
        // State is copied directly, not recomputed, so the clone matches even if Cost was set
        // without UpdateState.
        var sphere = new Sphere();
        sphere.Template = Template;
        sphere.Id = Id;
        sphere.PlayerIndex = PlayerIndex;
        sphere.Cost = Cost;
        sphere.MaxCost = MaxCost;
        sphere.Strength = Strength;
        sphere.State = State;
        return sphere;
    }

    private void Initialize()
    {
        UpdateState();
    }

    #region フィルター判定

    public bool IsLock { get { return State == SphereState.Lock; } }
    public bool IsReady { get { return State == SphereState.Ready; } }

    #endregion

    #region 操作

    /// <summary>
    /// The division is in float, so a zero MaxCost gives infinity or NaN instead of throwing.
    /// </summary>
    public float CostRate { get { return (float)Cost / MaxCost; } }

    /// <returns>余剰コスト</returns>
    public int AddCost(int cost)
    {
        // The excess over MaxCost is returned and Cost is capped; for example, Cost 8, MaxCost 10
        // and adding 5 give Cost 10, state Ready and a return of 3. Below the maximum, the state
        // is left unchanged.
        Cost += cost;
        if (Cost >= MaxCost)
        {
            int restCost = Cost - MaxCost;
            Cost = MaxCost;
            UpdateState();
            return restCost;
        }
        return 0;
    }

    public void UpdateState()
    {
        if (Cost >= MaxCost)
        {
            State = SphereState.Ready;
        }
        else
        {
            State = SphereState.Lock;
        }
    }

    #endregion

    public SphereActivateCommand CreateActivateCommand(BattleUnit sourceUnit)
    {
        var command = new SphereActivateCommand(this, sourceUnit);
        Template.ComputeDamage(this, command);
        return command;
    }

    #region serialization

    public void Serialize(CustomTypeBuffer buffer)
    {
        buffer.WriteInt(Id);
        // The fields after Id are narrowed to shorts, so they must stay within the short range to
        // survive the round trip.
        buffer.WriteShort((short)PlayerIndex);
        buffer.WriteShort((short)Template.id);
        buffer.WriteShort((short)Cost);
        buffer.WriteShort((short)MaxCost);
        buffer.WriteShort((short)Strength);
    }

    public void Deserialize(CustomTypeBuffer buffer)
    {
        Id = buffer.ReadInt();
        PlayerIndex = buffer.ReadShort();
        Template = SphereTemplate.Find(buffer.ReadShort());
        Cost = buffer.ReadShort();
        MaxCost = buffer.ReadShort();
        Strength = buffer.ReadShort();
        // State is not sent; it is rebuilt from Cost and MaxCost after reading.
        UpdateState();
    }
    #endregion
}
