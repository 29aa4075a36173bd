/*
 * Builds per-player footer content for multiplayer battles. Each player's playerIndex picks its
 * number label, time-limit label and balloon anchor from the serialized arrays, and a guard
 * balloon and a stamp balloon are instantiated under that anchor. Prepare wires HeadQuarter guard
 * results and stamp messages to the matching player's balloons, and SetTimeLimit shows the
 * countdown for one player while hiding all others.
 */
using System.Collections.Generic;
using UniRx;
using UnityEngine;

public class MultiFooter : BattleUIBase
{
    private static readonly string OWNER_PLAYER_LABEL = "YOU";

    [SerializeField]
    public UILabel[] playerNumberLabels;

    [SerializeField]
    public Transform[] balloonAnchors;

    [SerializeField]
    public GuardBalloon guardBalloonPrefab;

    [SerializeField]
    public StampBalloon stampBalloonPrefab;

    [SerializeField]
    public UILabel[] timeLimitLabels;

    class PlayerContent
    {
        public int PlayerIndex { get; set; }

        public UILabel PlayerNumberLabel { get; set; }

        public Transform BalloonAnchor { get; set; }

        public GuardBalloon GuardBalloon { get; set; }

        public StampBalloon StampBalloon { get; set; }

        public UILabel TimeLimitLabel { get; set; }

        /// <summary>
        /// playerIndex is used directly as an index into all three arrays, so each needs an entry
        /// for every index in play. Only the local player's number label is overwritten; the others
        /// keep the text set in the scene.
        /// </summary>
        public PlayerContent(BattlePlayer player, MultiFooter parent)
        {
            this.PlayerIndex = player.playerIndex;
            this.PlayerNumberLabel = parent.playerNumberLabels[this.PlayerIndex];

            if (player.isMe)  //自分の順番表示
            {
                this.PlayerNumberLabel.text = OWNER_PLAYER_LABEL;
            }

            this.TimeLimitLabel = parent.timeLimitLabels[this.PlayerIndex];

            this.BalloonAnchor = parent.balloonAnchors[this.PlayerIndex];
        
            this.PrepareGuardBalloon(parent);
            this.PrepareStampBalloon(parent);
        }

        private void PrepareGuardBalloon(MultiFooter parent)
        {
            // Both balloons start hidden; passing false to SetParent keeps their prefab-local
            // layout relative to the anchor.
            this.GuardBalloon = Instantiate(parent.guardBalloonPrefab);
            this.GuardBalloon.transform.SetParent(this.BalloonAnchor, false);
            this.GuardBalloon.gameObject.SetActive(false);
        }

        private void PrepareStampBalloon(MultiFooter parent)
        {
            this.StampBalloon = Instantiate(parent.stampBalloonPrefab);
            this.StampBalloon.transform.SetParent(this.BalloonAnchor, false);
            this.StampBalloon.gameObject.SetActive(false);
        }
    }

    #region non-public

    private Dictionary<int, PlayerContent> PlayerContentMap { get; set; }

    #endregion


    #region publilc

    public void Prepare()
    {
        //ソロは処理しない
        if (this.Battle.IsSolo)
        {
            return;
        }

        //プレイヤー数を保持する
        this.PlayerContentMap = new Dictionary<int, PlayerContent>(this.Battle.PlayerCount);

        //プレイヤー順リストを回す
        foreach (BattlePlayer player in this.Battle.PlayerList)
        {
            int playerIndex = player.playerIndex;
            var playerContent = new PlayerContent(player, this);
            // Dictionary.Add throws if two players share an index.
            this.PlayerContentMap.Add(playerIndex, playerContent);
        }

        this.HeadQuarter.OnGuardResultAsObservable().Subscribe(guardResultMap =>
        {
            foreach (var keyValueGuard in guardResultMap)
            {
                int playerId = keyValueGuard.Key;
                GuardResult guardResult = keyValueGuard.Value;
                // Results for ids with no footer entry are skipped.
                if (this.PlayerContentMap.ContainsKey(playerId))
                {
                    this.PlayerContentMap[playerId].GuardBalloon.Play(guardResult);
                }
            }
        }).AddTo(this);

        this.HeadQuarter.OnStampMessageAsObservable().Subscribe(stamp =>
        {
            int playerId = stamp.PlayerIndex;
            if (this.PlayerContentMap.ContainsKey(playerId))
            {
                this.PlayerContentMap[playerId].StampBalloon.Play(stamp.StampId);
            }
        }).AddTo(this);

        HideTimeLimit();
    }

    /// <summary>
    /// Requires Prepare to have built the map in a multiplayer battle. The time is floored for
    /// display, so 12.7 shows as 12.
    /// </summary>
    public void SetTimeLimit(int playerIndex, float time)
    {
        foreach (PlayerContent content in this.PlayerContentMap.Values)
        {
            if (playerIndex == content.PlayerIndex)
            {
                content.TimeLimitLabel.gameObject.SetActive(true);
                content.TimeLimitLabel.text = string.Format("{0}", Mathf.FloorToInt(time));
            }
            else
            {
                content.TimeLimitLabel.gameObject.SetActive(false);
            }
        }
    }

    public void HideTimeLimit()
    {
        // Player indexes double as array indexes and so are never negative, which makes -1 match
        // no player and hide every label.
        SetTimeLimit(-1, 0.0f);
    }
        
    #endregion


}
