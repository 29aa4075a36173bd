/*
 * Declares the kinds of battle command and a serializable Task that pairs a unit with a command.
 * Its constructors chain, so each longer form first sets the fields of the shorter one.
 */
using UnityEngine;

public class CommandManager : MonoBehaviour {
    public enum Command {
        Idle,
        Attack,
        Skill,
        Done,
        Death,
    }

    [System.Serializable]
    public class Task {
        [SerializeField] public Command command;
        [SerializeField] public BattleUnit unit;
        [SerializeField] public BattleUnit target;
        /// <summary>
        /// Stays 0 unless the four-argument constructor is used.
        /// </summary>
        [SerializeField] public int playerId;

        public Task(BattleUnit unit, Command command) {
            this.command = command;
            this.unit = unit;
        }

        public Task(BattleUnit unit, Command command, BattleUnit target)
            : this(unit, command) {
            this.target = target;
        }

        public Task(BattleUnit unit, Command command, BattleUnit target, int playerId) : this(unit, command, target) {
            this.playerId = playerId;
        }
    }
}
