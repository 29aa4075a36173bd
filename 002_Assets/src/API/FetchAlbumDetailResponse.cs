using System.Collections.Generic;

namespace API
{
    public class FetchAlbumDetailResponse : Response
    {
        public UnitMasterDataResponse UnitMasterData { get; private set; }

        public override void FromHash(Dictionary<string, object> hash)
        {
            base.FromHash(hash);
            this.UnitMasterData = new UnitMasterDataResponse();
            this.UnitMasterData.FromHash((Dictionary<string, object>)hash["a"]);
        }
    }
}
