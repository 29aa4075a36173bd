/*
 * Holds a time-limited campaign built from a server response, with its begin and end times
 * converted through TimeTools. It answers whether the campaign is currently running by comparing
 * those times to server time. A time equal to the Unix epoch in local time acts as an open bound:
 * such a begin counts as already started, and such an end is never reached.
 */
using System;
using System.Collections.Generic;

public class TrainingCampaign
{
    #region Constructor

    public TrainingCampaign() { }

    public TrainingCampaign(API.TrainingCampaignResponse response)
    {
        FromResponse(response);
    }

    #endregion Constructor

    #region Property

    public DateTime BeginAt {
        get;
        private set;
    }

    public string Name {
        get;
        private set;
    }

    public DateTime EndAt {
        get;
        private set;
    }

    #endregion Property

    #region Response

    public void FromResponse(API.TrainingCampaignResponse response)
    {
        BeginAt = TimeTools.TimeAt(response.BeginAt);
        EndAt = TimeTools.TimeAt(response.EndAt);
        Name = response.Name;
    }

    #endregion Response

    #region Method

    public bool IsEnable
    {
        get
        {
            return IsBegan && !IsEnded;
        }
    }

    public bool IsBegan {
        get {
            // Example: a BeginAt at the epoch makes IsBegan true whatever the clock says;
            // otherwise a BeginAt equal to the server time also counts as begun.
            if (DateTime.Compare(BeginAt, TimeTools.UNIX_EPOCH.ToLocalTime()) == 0) {
                return true;
            }

            if (BeginAt <= TimeTools.NowServerTime) {
                return true;
            }

            return false;
        }
    }

    public bool IsEnded {
        get {
            if (DateTime.Compare(EndAt, TimeTools.UNIX_EPOCH.ToLocalTime()) == 0) {
                return false;
            }

            // An EndAt equal to the server time already counts as ended, so the running window is
            // from BeginAt up to but not including EndAt.
            if (EndAt > TimeTools.NowServerTime) {
                return false;
            }

            return true;
        }
    }

    #endregion Method

    #region Static Method

    public static List<TrainingCampaign> Create(List<API.TrainingCampaignResponse> list)
    {
        List<TrainingCampaign> trainingCampaignList = new List<TrainingCampaign>();
        // A null input gives an empty list rather than null.
        if (null != list) {
            foreach (API.TrainingCampaignResponse response in list) {
                trainingCampaignList.Add(new TrainingCampaign(response));
            }
        }

        return trainingCampaignList;
    }

    #endregion Static Method
}
