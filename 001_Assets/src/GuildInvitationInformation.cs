/// <summary>
/// Wraps one guild invitation from the server, keeping its id and the guild built from the
/// response. Consume sends the accept-or-decline answer for that id. The class itself never sets
/// IsDenied.
/// </summary>
public class GuildInvitationInformation
{
    public GuildInvitationInformation(API.GuildInvitationInformationResponse response)
    {
        Id = response.Id;
        this.Guild = new Guild(response.Guild);
    }

    public int Id
    {
        get;
        set;
    }

    public Guild Guild
    {
        get;
        set;
    }

    public bool IsDenied
    {
        get;
        set;
    }

    public Promises.Promise<API.Response> Consume(bool approval)
    {
        var request = new API.GuildScoutConsumeRequest();
        request.Id = Id;
        request.Approval = approval;
        // The request carries this invitation's Id and the approval flag, and the caller gets the
        // request's promise back.
        return API.Requester.StartWith(request);
    }   
}
