/*
 * Shows one unit's icon with its level and awake labels, or an empty-slot look when there is no
 * unit. Awake records the sprite the icon starts with so that SetDefault can put it back later.
 * Prepare and SetDefault switch the three labels in opposite patterns.
 */
using UnityEngine;

public class BelongingUnitIconPart : MonoBehaviour
{
    /** スプライト */
    [SerializeField]
    UI2DSprite iconSprite;

    /** レベルラベル, Lv情報を非表示にするため, 関数を用意 */
    [SerializeField]
    UILabel levelLabel;

    /** 覚醒レベルラベル, 覚醒情報を非表示にするため, 関数を用意 */
    [SerializeField]
    UILabel awakeLabel;
	
    [SerializeField]
    UILabel overlayLabel;

    /// <summary>
    /// Filled in Awake, so SetDefault shows the scene's original sprite only if Awake has already
    /// run.
    /// </summary>
    Sprite defaultSprite;

	public void Awake()
    {
        defaultSprite = iconSprite.sprite2D;
    }

	public void Prepare(Unit unit)
    {
        // A null unit gets the empty-slot look: level and awake labels hidden, overlay label
        // shown.
        if (unit == null){
            SetDefault();
            return;
        }
        iconSprite.color = Color.white;
        LazyLoadUtility.LazyLoad(iconSprite, unit.IconPath);
        levelLabel.gameObject.SetActive(true);
        levelLabel.text = unit.LevelText;
        levelLabel.color = unit.LevelLabelColor;
        awakeLabel.gameObject.SetActive(true);
        Unit.SetAwakeLabel(unit, awakeLabel);
        overlayLabel.gameObject.SetActive(false);
    }

	public void SetDefault()
    {
        iconSprite.sprite2D = defaultSprite;
        levelLabel   .gameObject.SetActive(false);
        awakeLabel   .gameObject.SetActive(false);
        overlayLabel .gameObject.SetActive(true);
    }
}
