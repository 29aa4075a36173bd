using UnityEngine;

/// <summary>
/// One round gauge for a running guild ability. `UpdateView` stores the ability and shows either
/// the icon, level, border and overlay, or the empty background when the ability is out of time.
/// `UpdateTime` runs every frame from the list. When an ability shown as active runs out, it
/// switches the gauge to empty and calls the end callback once. Otherwise it sets the overlay fill
/// and turns the border from the ability's progress.
/// </summary>
public class GuildBattleAbilityItem : GuildBattleMonoBehaviour
{
    # region Field

    [SerializeField]
    private UI2DSprite icon; // ギルド必殺技ICON

    public UI2DSprite Icon
    {
        get { return icon; }
    }

    [SerializeField]
    private UISprite overlay; // ギルド必殺技Overlay

    public UISprite Overlay
    {
        get { return overlay; }
    }

    [SerializeField]
    private UILabel label; // ギルド必殺技Lv

    public UILabel Label
    {
        get { return label; }
    }

    [SerializeField]
    private GameObject borderLineRoot; // 枠線のGameObject

    public GameObject BorderLineRoot
    {
        get { return borderLineRoot; }
    }

    [SerializeField]
    private UISprite borderLineFixSprite; // 枠線 固定部分

    public UISprite BorderLineFixSprite
    {
        get { return borderLineFixSprite; }
    }

    [SerializeField]
    private UISprite borderLineTurnSprite; // 枠線 動く部分

    public UISprite BorderLineTurnSprite
    {
        get { return borderLineTurnSprite; }
    }

    [SerializeField]
    private UISprite emptyBgSprite; // ギルド必殺技無し状態のBg

    public UISprite EmptyBgSprite
    {
        get { return emptyBgSprite; }
    }
    # endregion

    public GuildBattleGuildAbilityData AbilityData { get; private set; }
    public bool IsActive { get; private set; }

    /// <summary>
    /// It is run when an ability shown as active runs out. The list passes its own `UpdateView` so
    /// the gauges get sorted again.
    /// </summary>
    public System.Action OnEndCallback { get; private set; }

    public void Prepare(System.Action onEndCallback)
    {
        // Clearing the data makes `UpdateTime` a no-op until `UpdateView` assigns an ability.
        AbilityData = null;
        OnEndCallback = onEndCallback;
    }

    public void UpdateView(GuildBattleGuildAbilityData abilityData)
    {
        AbilityData = abilityData;

        // An ability that is already out of time only switches to the empty background. The icon
        // and level keep their old values.
        if (!abilityData.IsOutOfTime)
        {
            SwitchActiveView(true);
            SetAbilityIcon(abilityData.GetIcon());
            SetLevelLabel(abilityData.Level);
        }
        else
        {
            SwitchActiveView(false);
        }
    }

    // 進行中のアビリティか非進行中のアビリティかの表示
    private void SwitchActiveView(bool isActive)
    {
        Label.gameObject.SetActive(isActive);
        Icon.gameObject.SetActive(isActive);

        BorderLineRoot.gameObject.SetActive(isActive);
        Overlay.gameObject.SetActive(isActive);

        EmptyBgSprite.gameObject.SetActive(!isActive);

        IsActive = isActive;
    }

    public void UpdateTime()
    {
        if (AbilityData == null)
        {
            return;
        }

        // This fires only once per ending: `SwitchActiveView(false)` clears `IsActive`, so later
        // frames skip it. The callback may call `UpdateView` on this item with new data, which the
        // check below then reads.
        if (IsActive && AbilityData.IsOutOfTime)
        {
            // 終了！
            SwitchActiveView(false);
            if (OnEndCallback != null)
            {
                OnEndCallback();
            }
        }

        if (AbilityData.IsOutOfTime)
        {
            return;
        }

        // The progress value is used directly as the overlay fill and as a fraction of a full turn
        // for the border.
        float progressPercent = AbilityData.GetProgress();
        SetOverlay(progressPercent);
        SetBorderLine(progressPercent);
    }

    # region private method

    /// <summary>
    /// 影響下にあるギルド必殺技のアイコンのセット
    /// </summary>
    /// <param name="sprite"></param>
    private void SetAbilityIcon(string sprite)
    {
        Icon.sprite2D = SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite(sprite);
    }

    /// <summary>
    /// ギルド必殺技のLvラベルの設定
    /// </summary>
    /// <param name="level"></param>
    private void SetLevelLabel(int level)
    {
        Label.text = "Lv" + level;
    }

    // 効果時間に合わせてOverlayの表示tを変更する
    private void SetOverlay(float percent)
    {
        Overlay.fillAmount = percent;
    }

    // 効果時間に合わせて枠線の表示を変更する
    private void SetBorderLine(float percent)
    {
        // Below 0.01 the border is hidden. For example, 0.005 hides it and 0.25 shows it.
        bool hasTime = percent > 0.01f;
        BorderLineRoot.SetActive(hasTime);

        if (!hasTime)
        {
            return;
        }

        // For example, 0.25 gives -90 degrees around Z, and 1.0 gives -360, one full turn.
        float lineRotation = percent * -360f;
        BorderLineTurnSprite.transform.rotation = Quaternion.Euler(0.0f, 0.0f, lineRotation);
    }

    #endregion
}
