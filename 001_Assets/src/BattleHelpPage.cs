/*
 * A menu page with no behaviour beyond BattlePageBase.
 */
using UnityEngine;

public class BattleHelpPage : BattlePageBase {
}
