/*
 * Reads combo bonus figures from six required keys, "a" to "f", and throws KeyNotFoundException if
 * any of them is missing.
 */
using System.Collections.Generic;

namespace API
{
    public class ComboBonusResponse : Response
    {
        public int ComboBonus { get; private set; }
        public float ComboRate { get; private set; }
        public int EnemyDrop { get; private set; }
        public bool IsHighScore { get; private set; }
        public int MaxCombo { get; private set; }
        public int QuestDrop { get; private set; }

        public override void FromHash(Dictionary<string, object> hash)
        {
            base.FromHash(hash);
            this.ComboBonus = (int)hash["a"];
            // Unboxing needs the stored value to be exactly a float; a boxed double or int here
            // throws InvalidCastException.
            this.ComboRate = (float)hash["b"];
            this.EnemyDrop = (int)hash["c"];
            this.IsHighScore = (bool)hash["d"];
            this.MaxCombo = (int)hash["e"];
            this.QuestDrop = (int)hash["f"];
        }
    }
}
