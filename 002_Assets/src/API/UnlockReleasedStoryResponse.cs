using System.Collections.Generic;

namespace API
{
    public class UnlockReleasedStoryResponse : Response
    {
        public List<ArchivedStoryResponse> ArchivedStoryList { get; private set; }
        public List<UpdateInfoResponse> Updates { get; private set; }

        public override void FromHash(Dictionary<string, object> hash)
        {
            base.FromHash(hash);
            this.ArchivedStoryList = new List<ArchivedStoryResponse>();
            foreach (var item in (List<object>)hash["a"]) {
                var archivedStoryListItem = new ArchivedStoryResponse();
                archivedStoryListItem.FromHash((Dictionary<string, object>)item);
                this.ArchivedStoryList.Add(archivedStoryListItem);
            }
            this.Updates = new List<UpdateInfoResponse>();
            foreach (var item in (List<object>)hash["b"]) {
                var updatesItem = new UpdateInfoResponse();
                updatesItem.FromHash((Dictionary<string, object>)item);
                this.Updates.Add(updatesItem);
            }
        }
    }
}
