/*
 * Builds the body for the "choice_realm" endpoint, carrying only the chosen realm id under key
 * "a"; each ToHash call returns a new dictionary.
 */
using System.Collections.Generic;

namespace API
{
    public class ChoiceRealmRequest : Request
    {
        public ChoiceRealmRequest() {
            Endpoint = "choice_realm";
        }

        public int RealmId { get; set; }

        public override Dictionary<string, object> ToHash()
        {
            var hash = new Dictionary<string, object>();
            hash.Add("a", RealmId);
            return hash;
        }
    }
}
