/*
 * Resolves BGM asset names for pages. The my-page track comes from the user's special schedule
 * while that schedule is active; otherwise it comes from a cached name filled from player
 * configuration, with a default as fallback. Other pages use fixed names or names built from a
 * chapter number.
 */
using System;
using UnityEngine;

public static class PageBgm
{
    public static string MyPage
    {
        get
        {
            if (MyPageBgmUnchangeable())
            {
                return SingletonMonoBehaviour<UserService>.Instance.MyPageBgmAssetName;
            }

            // The cache is filled only once, so ResetMyPageBgm must be called again to pick up a
            // change in configuration.
            if (mypageBgm == string.Empty)
            {
                ResetMyPageBgm();
            }
            return mypageBgm;
        }
    }

    public static string EventByChapterId(int chapterId)
    {
        // Example: chapter 3 gives event_bgm3.
        return string.Format("event_bgm{0}", chapterId);
    }

    public static string GuildBgm
    {
        get
        {
            return "realm_bgm";
        }
    }

    public static string MultiBgm
    {
        get
        {
            return "multi_bgm";
        }
    }

    public static string InformationListBgm
    {
        get
        {
            return "information_list";
        }
    }

    public static bool MyPageBgmUnchangeable()
    {
        DateTime beginAt = SingletonMonoBehaviour<UserService>.Instance.MyPageBgmBeginAt;
        DateTime endAt = SingletonMonoBehaviour<UserService>.Instance.MyPageBgmEndAt;

        if (IsBegin(beginAt) && IsNotEnded(endAt))
        {
            return true;
        }

        return false;
    }

    public static string GetMepageSpecialBgmName()
    {
        return SingletonMonoBehaviour<UserService>.Instance.MyPageBgmName;
    }

    public static void ResetMyPageBgm()
    {
        Configuration config = SingletonMonoBehaviour<UserService>.Instance.Player.Configuration;
        mypageBgm = config.HomeBgmAssetName;

        // A null or empty configured name falls back to the default asset.
        if (string.IsNullOrEmpty(mypageBgm))
        {
            mypageBgm = DEFUALT_MYPAGE_BGM;
        }
    }

    private static bool IsBegin(DateTime beginAt)
    {
        // A begin time equal to the epoch in local time counts as already begun, so an unset start
        // sets no lower bound.
        if (DateTime.Compare(beginAt, TimeTools.UNIX_EPOCH.ToLocalTime()) == 0)
        {
            return true;
        }

        if (beginAt <= TimeTools.NowServerTime)
        {
            return true;
        }

        return false;
    }

    private static bool IsNotEnded(DateTime endAt)
    {
        // An end time equal to the epoch counts as ended, so without an end time the special track
        // never applies.
        if (DateTime.Compare(endAt, TimeTools.UNIX_EPOCH.ToLocalTime()) == 0)
        {
            return false;
        }

        if (endAt > TimeTools.NowServerTime)
        {
            return true;
        }

        return false;
    }

    private static readonly string DEFUALT_MYPAGE_BGM = "mypage_bgm";

    private static string mypageBgm = string.Empty;
}
