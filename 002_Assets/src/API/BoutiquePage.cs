/*
 * Fetches one boutique page: the request sends a page id to the "boutique_page" endpoint, and the
 * response parses the trade page header, the list of item trades, the items and the unit master
 * data. Each nested object is built by a fresh child response calling FromHash on its own
 * dictionary.
 */
using System.Collections.Generic;

namespace API {
    public class BoutiquePageRequest: Request {
        // request
        public int PageId { get; set; }

        public override System.Collections.Generic.Dictionary<string, object> ToHash()
        {
            var ret = new System.Collections.Generic.Dictionary<string, object>();
            // PageId is always sent, so an unset request asks for page 0.
            ret.Add("a", PageId);
            return ret;
        }

        public BoutiquePageRequest () {
            Endpoint = "boutique_page";
        }
    }
    public class BoutiquePageResponse: Response {
        // response
        public ItemTradePageResponse ItemTradePage { get; private set; }
        public List<ItemTradeResponse> ItemTrades { get; private set; }
        public List<ItemResponse> Items { get; private set; }
        public UnitMasterDataResponse UnitMasterData { get; private set; }

        public override void FromHash (Dictionary<string, object> hash)
        {
            base.FromHash (hash);
            // The page header comes from key "d" although it is parsed first, since parsing
            // follows property order rather than key order; all four keys are required.
            ItemTradePage = new ItemTradePageResponse();
            ItemTradePage.FromHash((Dictionary<string, object>)hash["d"]);
            ItemTrades = new List<ItemTradeResponse>();
            foreach (var item in ((List<object>)hash["a"])) {
                var tmpItemTrades = new ItemTradeResponse();
                tmpItemTrades.FromHash((Dictionary<string, object>)item);
                ItemTrades.Add(tmpItemTrades);
            }
            Items = new List<ItemResponse>();
            foreach (var item in ((List<object>)hash["b"])) {
                var tmpItems = new ItemResponse();
                tmpItems.FromHash((Dictionary<string, object>)item);
                Items.Add(tmpItems);
            }
            UnitMasterData = new UnitMasterDataResponse();
            UnitMasterData.FromHash((Dictionary<string, object>)hash["c"]);
        }
    }
}
