/*
 * Wraps a pending guild join request, with its id and applicant, and sends the approve or reject
 * decision for it.
 */
using Promises;

using API;
public class SubscriptionInformation
{

	public SubscriptionInformation(GuildSubscriptionInformationResponse response)
	{
		Id = response.Id;
		Player = new PlayerInformation(response.Player);
	}

	public int Id { get; set; }
	public PlayerInformation Player { get; set; }

	public Promise<Response> Consume(bool approval)
	{
		var request = new GuildSubscriptionConsumeRequest();
		request.Id = Id;
		request.Approval = approval;

		// The returned promise settles with the server's response to the consume request.
		return Requester.StartWith(request);
	}
}
