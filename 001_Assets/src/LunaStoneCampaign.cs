/*
 * Campaign record with a name, description and time window, built from a server response. IsEnable
 * is true while the campaign has begun and not yet ended. A boundary equal to the Unix epoch in
 * local time counts as unset, so a missing start means already begun and a missing end means never
 * ending. Create turns a response list into campaigns.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// ルナストーンのキャンペーンにあたるもの
/// </summary>
public class LunaStoneCampaign
{
    public string Name { get; private set; }
    public string Description { get; private set; }
    public DateTime BeginAt { get; private set; }
    public DateTime EndAt { get; private set; }

    public LunaStoneCampaign()
    {
    }

    public LunaStoneCampaign(API.LunaStoneCampaignResponse response)
    {
        FromResponse(response);
    }

    public void FromResponse(API.LunaStoneCampaignResponse response)
    {
        Name = response.Name;
        Description = response.Description;
        BeginAt = TimeTools.TimeAt(response.BeginAt);
        EndAt = TimeTools.TimeAt(response.EndAt);
    }

    public bool IsEnable
    {
        get { return IsBegan && !IsEnded; }
    }
	
	public bool IsBegan
		{
		get
			{
			// 開始日時が未定なら常に開始している
			if (DateTime.Compare(BeginAt, TimeTools.UNIX_EPOCH.ToLocalTime()) == 0)
				{
				return true;
				}
			// 開始日時を過ぎていれば開始している
			if (BeginAt <= TimeTools.NowServerTime)
				{
				return true;
				}
			// それ以外は開始していない
			return false;
			}
		}

    public bool IsEnded
		{
		get
			{
			// 終了日時が未定なら常に終了していない
			if (DateTime.Compare(EndAt, TimeTools.UNIX_EPOCH.ToLocalTime()) == 0)
				{
				return false;
				}
			// 終了日時より前なら終了していない
			if (EndAt > TimeTools.NowServerTime)
				{
				return false;
				}
			// それ以外は終了している
			return true;
			}
		}
    
    /// <summary>
    /// A null list gives an empty list instead of an exception, and the response order is kept.
    /// </summary>
    public static List<LunaStoneCampaign> Create(List<API.LunaStoneCampaignResponse> list)
    {
        List<LunaStoneCampaign> campaigns = new List<LunaStoneCampaign> ();
        if (list != null)
        {
            foreach (API.LunaStoneCampaignResponse oldCampaign in list)
            {
                campaigns.Add(new LunaStoneCampaign(oldCampaign));
            }
        }
        
        return campaigns;
    }
}
