/*
 * Parses a chapter record: the required int Id from "a", a nested ChapterMasterDataResponse built
 * from the dictionary at "b", and Status from "c".
 */
using System.Collections.Generic;

namespace API {
    public class UserChapterResponse : Response {

        public int Id { get; private set; }
        public ChapterMasterDataResponse Master { get; private set; }
        public int Status { get; private set; }

        public override void FromHash(Dictionary<string, object> hash) {
            base.FromHash(hash);
            Id = (int)hash["a"];
            Master = new ChapterMasterDataResponse();
            Master.FromHash((Dictionary<string, object>)hash["b"]);
            Status = (int)hash["c"];
        }
    }
}
