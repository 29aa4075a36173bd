/*
 * Builds the "evolution_unit" request from three values the caller sets: EvolutionUnitId under key
 * "a", UnitId under "b" and EvolutionAwakeCount under "c".
 */
namespace API
{
    using System.Collections.Generic;

    public class EvolutionUnitRequest : Request
    {
        public EvolutionUnitRequest()
        {
            this.Endpoint = "evolution_unit";
        }

        public int EvolutionAwakeCount
        {
            get;
            set;
        }

        public int EvolutionUnitId
        {
            get;
            set;
        }

        /// <summary>
        /// UnitId is a string while EvolutionUnitId is an int, and each is sent with its own type.
        /// </summary>
        public string UnitId
        {
            get;
            set;
        }

        public override Dictionary<string, object> ToHash()
        {
            Dictionary<string, object> dictionary = new Dictionary<string, object>();
            dictionary.Add("c", this.EvolutionAwakeCount);
            dictionary.Add("a", this.EvolutionUnitId);
            dictionary.Add("b", this.UnitId);
            return dictionary;
        }
    }
}
