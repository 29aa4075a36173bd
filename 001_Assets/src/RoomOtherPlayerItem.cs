using UnityEngine;

/// <summary>
/// マルチロビーの他のプレイヤーの欄（何人目か、称号、リーダースキル、準備完了）.
/// </summary>
public class RoomOtherPlayerItem : MonoBehaviour
{
    [SerializeField]
    private UILabel userNameLabel;

    [SerializeField]
    private UILabel leaderSkillLabel;

    [SerializeField]
    private GameObject readyObject;

    [SerializeField]
    private GameObject waitingObject;

    [SerializeField]
    private PlayerTitleItem playerTitleItem;

    private RoomModel roomModel;

    public string UserId { get; private set; }

    public int PlayerOrderIndex { get; private set; }

    public void Prepare(RoomModel roomModel)
    {
        this.roomModel = roomModel;
        SetPlayer(0, null, null);
    }

    public void SetActive(bool isActive)
    {
        this.gameObject.SetActive(isActive);
    }

    /// <summary>
    /// 欄にプレイヤーを割り当てる. userIdがnullなら空き（募集中）にする.
    /// </summary>
    public void SetPlayer(int playerOrderIndex, string userId, PhotonPlayer photonPlayer)
    {
        this.PlayerOrderIndex = playerOrderIndex;
        this.UserId = userId;

        bool isJoined = !string.IsNullOrEmpty(userId);
        this.waitingObject.SetActive(!isJoined);
        this.playerTitleItem.gameObject.SetActive(false);

        if (!isJoined)
        {
            this.userNameLabel.text = "募集中...";
            this.leaderSkillLabel.text = string.Empty;
            this.readyObject.SetActive(false);
            return;
        }

        this.userNameLabel.text = string.Format("{0}P", playerOrderIndex + 1);
        var gradient = RoomModel.PlayerColorGradients(playerOrderIndex);
        this.userNameLabel.gradientTop = gradient[0];
        this.userNameLabel.gradientBottom = gradient[1];

        Degree degree;
        if (this.roomModel != null && this.roomModel.PlayerDegreeMap.TryGetValue(userId, out degree))
        {
            this.playerTitleItem.gameObject.SetActive(true);
            this.playerTitleItem.Prepare(degree);
        }

        bool isReady = photonPlayer != null && photonPlayer.customProperties.GetValue("IsReady", false);
        this.readyObject.SetActive(isReady);
    }

    public void SetLeaderSkill(string leaderSkillText)
    {
        this.leaderSkillLabel.text = leaderSkillText;
    }
}
