/*
 * Shows one title: Prepare loads its icon through the resource service, sets its name, keeps the
 * Degree for callers and activates the item.
 */
using UnityEngine;
using UniRx;

public class PlayerTitleItem : MonoBehaviour {
    [SerializeField]
    protected UI2DSprite iconSprite;

    [SerializeField]
    protected UILabel label;

    public Degree Degree { get; protected set; }

    public void Prepare(Degree degree) {
        iconSprite.sprite2D = SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite(degree.AssetBundleFilePath());
        label.text = degree.Name;
        Degree     = degree;
        gameObject.SetActive(true);
    }
}
