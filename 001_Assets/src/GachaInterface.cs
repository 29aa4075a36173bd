/*
 * Groups the gachas whose interface master id matches this one and builds banner and pickup
 * resource paths from the master's ids. IsFree, IsTicketLink and ComputeEndAtBadge all read only
 * the first gacha in that group.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using API;

public class GachaInterface {
    public GachaInterface(GachaInterfaceResponse response) {
        Master = response;
    }

    public GachaInterfaceResponse Master { get; private set; }

    /// <summary>
    /// Rebuilt on every access by scanning UserService.Instance.GachaMap. Members that call First()
    /// on it throw if no gacha matches this interface.
    /// </summary>
    public List<Gacha> GachaList {
        get {
            return UserService.Instance.GachaMap.Values.Where(gacha => gacha.Interface.Master.Id == Master.Id).ToList();
        }
    }

    public string RandomBalloonText {
        get {
            // Random.Range with int bounds excludes the upper bound, so with three texts the index
            // is 0, 1 or 2.
            int index = UnityEngine.Random.Range(0, Master.BalloonText.Count);
            return Master.BalloonText[index] as string;
        }
    }

    public string BannerPath {
        get { return string.Format("Sprites/Call/Banner/{0}", Master.BannerId); }
    }

    public string InformationBannerPath {
        get { return GetInformationBannerPath(Master.BannerId); }
    }

    public string HomeBannerPath {
        get { return string.Format("Sprites/Call/HomeBanner/{0}", Master.BannerId); }
    }

    public static string GetInformationBannerPath(int bannerId) {
        return string.Format("Sprites/Call/InformationBanner/{0}", bannerId);
    }

    public string TabItemPath {
        get { return string.Format("Sprites/Call/SmallBanner/{0}", Master.BannerId); }
    }

    public string PickupAssetBundlePath {
        get { return string.Format("commons/animation/pickups/{0}", Master.PickupId); }
    }

    public string PickupPrefabPath {
        get { return string.Format("Commons/Animation/Pickups/{0}/pickup", Master.PickupId); }
    }

    public bool IsFree {
        get { return this.GachaList.First().IsFree; }
    }

    public bool IsTicketLink {
        get { return this.GachaList.First().PayType == GachaPayType.TicketLink; }
    }

    /// <summary>
    /// Looks up the badge entry whose Id equals the first gacha's id. When no entry matches, it
    /// returns TimeTools.Default.
    /// </summary>
    public DateTime ComputeEndAtBadge(List<GachaBadgeInfoResponse> gachaBadgeInfos) {
        var gacha = this.GachaList.First();
        var firstBadgeInfoResponse = gachaBadgeInfos.FirstOrDefault(info => info.Id == gacha.Id);
        return firstBadgeInfoResponse != null ? TimeTools.TimeAt(firstBadgeInfoResponse.EndAt) : TimeTools.Default;
    }
}
