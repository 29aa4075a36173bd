/*
 * Times guard taps per player. Prepare records a Tap stamped with Time.time for a player who has
 * none yet, and later reads compare the elapsed time with the thresholds to grade the guard.
 * Results map to animation names. Teardown turns the guard off, clears every tap and raises
 * OnFinished.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

public class ShieldModel : MonoBehaviour
{
    public class Tap
    {
        public int playerId;
        public float tapTime;

        public Tap(int playerId)
        {
            this.playerId = playerId;
            // Time.time is scaled game time, so a changed time scale stretches or shrinks the
            // windows.
            tapTime = Time.time;
        }

        // Resultの判定
        public Result GetResult()
        {
            // For example, a tap 0.05 s ago is Perfect, 0.2 s ago is Good, and 0.3 s or more is
            // Miss. Perfect is checked first because its window lies inside Good's.
            float delta = Time.time - tapTime;
            if (delta < PERFECT_THRESHOLD)
            {
                return Result.Perfect;
            }
            if (delta < GOOD_THRESHOLD)
            {
                return Result.Good;
            }
            return Result.Miss;
        }
    }

    public enum Result
    {
        /// <summary>
        /// GetResult never returns Untouched.
        /// </summary>
        Untouched, // 対象外
        Perfect,
        Good,
        Miss,
    }

    /// <summary>
    /// Untouched has no key here, so indexing the map with it throws KeyNotFoundException.
    /// </summary>
    public static readonly Dictionary<Result, string> RESULT_ANIMATION_MAP = new Dictionary<Result, string>()
    {
        {Result.Miss,    "guard"},
        {Result.Good,    "Guard01"},
        {Result.Perfect, "Guard02"},
    };

    public static readonly float PERFECT_THRESHOLD = 0.1f;
    public static readonly float GOOD_THRESHOLD     = 0.3f;
    /// <summary>
    /// IsMiss uses &gt; against this value while IsGood uses &lt;, so a tap exactly 0.3 s old
    /// counts as neither.
    /// </summary>
    public static readonly float LIVE_THRESHOLD     = 0.3f;

    public static readonly float PERFECT_DAMAGE_RATE = 0.70f;
    public static readonly float GOOD_DAMAGE_RATE = 0.85f;
    
    /// <summary>
    /// Keyed by playerId, so each player holds at most one Tap until Teardown clears the map.
    /// </summary>
    public Dictionary<int, Tap> tapMap = new Dictionary<int, Tap>();

    private float timeDelta;
    private bool isGuard;

    public event Action OnFinished;

    /// <summary>
    /// ゲストでもゲストでなくても何かタップされた（誰かが）
    /// </summary>
    public bool IsPerfect
    {
        get
        {
            if (tapMap.Count == 0)
            {
                return false;
            }
            // Any player's tap counts, so one recent tap among several makes the whole guard
            // Perfect. IsGood and IsMiss can both be true when players tapped at different times.
            return tapMap.Values.Any((tap) => Time.time - tap.tapTime < PERFECT_THRESHOLD);
        }
    }
    //ゲストでもゲストでなくても何かが
    public bool IsGood
    {
        get
        {
            if (tapMap.Count == 0)
            {
                return false;
            }
            return tapMap.Values.Any((tap) => Time.time - tap.tapTime < GOOD_THRESHOLD);
        }
    }

    //ゲストでもゲストでなくても何かが
    public bool IsMiss
    {
        get
        {
            if (tapMap.Count == 0)
            {
                return false;
            }
            return tapMap.Values.Any((tap) => Time.time - tap.tapTime > LIVE_THRESHOLD);
        }
    }

    public ShieldModel Prepare(int playerId)
    {
        //リストに入っていなければ入れる
        if (!tapMap.ContainsKey(playerId))
        {
            tapMap.Add(playerId, new Tap(playerId));
        }

        // Each Prepare resets the running time and turns guarding on.
        timeDelta = 0;
        isGuard = true;

        return this;
    }

    public void Teardown()
    {
        isGuard = false;
        tapMap.Clear();

        // The event is null when nothing has subscribed, hence the check.
        if (OnFinished != null)
        {
            OnFinished();
        }
    }

    void Update()
    {
        // Time accumulates only between Prepare and Teardown.
        if (isGuard)
        {
            timeDelta += RealTime.deltaTime;
        }
    }
}
