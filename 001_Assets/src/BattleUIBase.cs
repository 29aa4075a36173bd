/*
 * Empty common base for battle UI parts such as the header and footer.
 */
using UnityEngine;

public class BattleUIBase : BattleMonoBehaviour {
}
