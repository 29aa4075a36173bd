/*
 * Builds the "cure_battle_point" request; the call carries no parameters, so its body is always a
 * new empty dictionary.
 */
using System.Collections.Generic;

namespace API
{
    public class CureBattlePointRequest : Request
    {
        public CureBattlePointRequest() {
            Endpoint = "cure_battle_point";
        }

        public override Dictionary<string, object> ToHash()
        {
            var hash = new Dictionary<string, object>();
            return hash;
        }
    }
}
