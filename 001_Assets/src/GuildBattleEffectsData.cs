/*
 * Holds the current battle effects: the fever and finished flags, member abilities, member attacks
 * and occupation bonuses. Prepare must run first to create the lists and the bonus holder. Both
 * UpdateFromResponse overloads reset everything before reading, so a null response leaves a
 * cleared state, not stale effects. The single-ability overload then adds only that one ability,
 * while the fetch overload fills the flags, the bonuses and both lists. Clone builds a separate
 * holder with new lists.
 */
using System.Collections.Generic;

public class GuildBattleEffectsData
{
    public bool Fever { get; private set; }

    public bool Finished { get; private set; }

    public bool FullFinishedEffect { get; private set; }

    public List<GuildBattleMemberAbilityData> MemberAbilities { get; private set; }

    public List<GuildBattleMemberAttackData> MemberAttacks { get; private set; }

    public GuildBattleOccupationBonusesData OccupationBonuses { get; private set; }

    public void Prepare()
    {
        MemberAbilities = new List<GuildBattleMemberAbilityData>();
        MemberAttacks = new List<GuildBattleMemberAttackData>();
        OccupationBonuses = new GuildBattleOccupationBonusesData();
    }

    public void UpdateFromResponse(API.FetchBattleMemberAbilityResponse response)
    {
        ResetEffects();

        if (response == null)
        {
            return;
        }

        UpdateMemberAbility(response);
    }

    public void UpdateFromResponse(API.FetchBattleEffectsResponse response)
    {
        ResetEffects();

        if (response == null)
        {
            return;
        }

        Fever = response.Fever;
        Finished = response.Finished;
        FullFinishedEffect = response.FullFinishedEffect;

        OccupationBonuses.UpdateFromResponse(response.OccupationBonuses);
        UpdateMemberAbilities(response.MemberAbilities);
        UpdateMemberAttacks(response.MemberAttacks);
    }

    void ResetEffects()
    {
        Fever = false;
        Finished = false;
        FullFinishedEffect = false;

        // The bonus holder and the lists are cleared in place, not replaced, so references to them
        // taken before the update stay the same objects afterwards.
        OccupationBonuses.ClearData();

        MemberAttacks.Clear();
        MemberAbilities.Clear();
    }

    void UpdateMemberAbility(API.FetchBattleMemberAbilityResponse response)
    {
        if (response == null)
        {
            return;
        }

        var data = new GuildBattleMemberAbilityData();
        data.UpdateFromResponse(response);
        MemberAbilities.Add(data);
    }

    void UpdateMemberAbilities(List<API.FetchBattleMemberAbilityResponse> responses)
    {
        if (responses == null)
        {
            return;
        }

        var responseCount = responses.Count;
        for (var i = 0; i < responseCount; ++i)
        {
            var data = new GuildBattleMemberAbilityData();
            data.UpdateFromResponse(responses[i]);
            MemberAbilities.Add(data);
        }
    }

    /// <summary>
    /// Appends without clearing. A direct call adds to whatever entries are already held; only the
    /// fetch overload resets the list first.
    /// </summary>
    public void UpdateMemberAttacks(List<API.FetchBattleMemberAttackResponse> responses)
    {
        if (responses == null)
        {
            return;
        }

        var responseCount = responses.Count;
        for (var i = 0; i < responseCount; ++i)
        {
            var response = responses[i];
            var data = new GuildBattleMemberAttackData();

            data.UpdateFromResponse(response);
            MemberAttacks.Add(data);
        }
    }

    public GuildBattleEffectsData Clone()
    {
        var data = new GuildBattleEffectsData();
        data.Prepare();
        data.Fever = Fever;
        data.Finished = Finished;
        data.FullFinishedEffect = FullFinishedEffect;
        // AddRange copies references, so the clone's lists share their entry objects with this
        // instance. The occupation bonuses go through Copy instead.
        data.MemberAbilities.AddRange(MemberAbilities);
        data.MemberAttacks.AddRange(MemberAttacks);
        data.OccupationBonuses.Copy(OccupationBonuses);

        return data;
    }
}
