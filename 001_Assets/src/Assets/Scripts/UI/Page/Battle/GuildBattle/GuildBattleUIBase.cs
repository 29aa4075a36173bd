public class GuildBattleUIBase : GuildBattleMonoBehaviour {
}
