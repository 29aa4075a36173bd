/*
 * Builds the "cure_stamina" request; it takes no parameters, so ToHash returns a new empty
 * dictionary.
 */
using System.Collections.Generic;

namespace API
{
    public class CureStaminaRequest : Request
    {
        public CureStaminaRequest() {
            Endpoint = "cure_stamina";
        }

        public override Dictionary<string, object> ToHash()
        {
            var hash = new Dictionary<string, object>();
            return hash;
        }
    }
}
