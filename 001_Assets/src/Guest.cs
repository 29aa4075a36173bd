/*
 * A Companion built from a guest response and tagged Types.Guest, or rebuilt from a dictionary
 * through the base constructor. It is selectable only while no help time is recorded. It supplies
 * its own label gradient colors and a fixed thumbnail label.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using API;

public class Guest : Companion {
    public enum SampleType {
        Default = 1,
        Attribute = 2,
        Realm = 3,
    }

    public Guest(GuestResponse response) : base(
            id: response.Id,
            name: response.Name,
            message: response.Message,
            rank: response.Rank,
            loggedAt: response.LoggedAt,
            leaderUnitResponse: response.LeaderUnit,
            helperUnitResponse: response.HelperUnit,
            degreeResponse: response.Degree
    ) {
        Type = Types.Guest;
    }

    // NOTE: Instantiateされてアドレスが変わるのでSqlムリ。FriendListはOK
    public Guest(Dictionary<string, object> hash) : base(hash) { }

    /// <summary>
    /// True while HelpedAt still holds the default DateTime. Once a help time is set, the guest
    /// stays unselectable until Reactivate resets it.
    /// </summary>
    public bool CanSelect {
        get {
            return HelpedAt == default(DateTime);
        }
    }

    public void Reactivate() {
        HelpedAt = default(DateTime);
    }

    /// <summary>
    /// Adds nothing to the base hash.
    /// </summary>
    public override Dictionary<string, object> ToHash() {
        var hash = base.ToHash();
        return hash;
    }

    public override Color LabelGradientTop {
        get { return new Color(1f, 0.6039216f, 0.7607843f); } // ff9ac2
    }

    public override Color LabelGradientBottom {
        get { return new Color(1f, 0f, 0.39215687f); } // ff0064
    }

    public override string ThumbnailLabel {
        get { return "Guest"; }
    }
}
