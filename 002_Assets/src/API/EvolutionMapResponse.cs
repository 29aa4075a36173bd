/*
 * Parses one evolution option: an integer Cost at "a", the target unit's nested hash at "b" filled
 * into a new UnitMasterDataResponse, and the untyped list at "c" kept as RequiredItems.
 */
namespace API
{
    using System.Collections.Generic;

    public class EvolutionMapResponse : Response
    {
        public int Cost
        {
            get;
            private set;
        }

        public UnitMasterDataResponse EvolutionUnit
        {
            get;
            private set;
        }

        public List<object> RequiredItems
        {
            get;
            private set;
        }

        public override void FromHash(Dictionary<string, object> hash)
        {
            base.FromHash(hash);
            this.Cost = (int) hash["a"];
            this.EvolutionUnit = new UnitMasterDataResponse();
            this.EvolutionUnit.FromHash((Dictionary<string, object>) hash["b"]);
            // All three keys are required, and the list's elements are left untyped.
            this.RequiredItems = (List<object>) hash["c"];
        }
    }
}
