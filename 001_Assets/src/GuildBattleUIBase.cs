/// <summary>
/// Empty base class that adds nothing to GuildBattleMonoBehaviour.
/// </summary>
public class GuildBattleUIBase : GuildBattleMonoBehaviour {
}
