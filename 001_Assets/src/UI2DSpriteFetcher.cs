/*
 * Loads a sprite from ResourcePath into the sibling UI2DSprite when the object is enabled, and
 * clears it again when the object is disabled. Fetch only starts if the sprite is empty and a path
 * is set. After ResourceService finishes the fetch, it assigns the loaded sprite and remembers it.
 * Unfetch clears the sprite only while it is still that remembered one, so a sprite set by other
 * code survives disabling.
 */
using System;
using UnityEngine;
using UniRx;

[RequireComponent(typeof(UI2DSprite))]
public class UI2DSpriteFetcher : MonoBehaviour
{
    private Sprite fetchedSprite;

    public string ResourcePath;

    public UI2DSprite Sprite
    {
        get {
            try {
                // The component is looked up once and cached.
                return this.sprite ?? (this.sprite = this.GetComponent<UI2DSprite>());
            }
            catch(Exception) {
                return this.sprite = null;
            }
        }
    }

    private UI2DSprite sprite;

    public void Fetch()
    {
        if (this.Sprite.sprite2D == null && !String.IsNullOrEmpty(this.ResourcePath))
        {
            ResourceService.Instance.WillFetch(this.ResourcePath).Subscribe(_ =>
            {
                // Checked again because the fetch completes later. A sprite assigned in the
                // meantime is not overwritten.
                if (this.Sprite != null && this.Sprite.sprite2D == null)
                {
                    this.Sprite.sprite2D = ResourceService.Instance.LoadSprite(this.ResourcePath);
                    fetchedSprite = this.Sprite.sprite2D;
                }
            });
        }
    }

    void OnEnable()
    {
        this.Fetch();
    }

    public void Unfetch()
    {
        if (fetchedSprite != null && fetchedSprite == this.Sprite.sprite2D)
        {
            if (this.Sprite != null)
            {
                this.Sprite.sprite2D = null;
            }
        }
    }


    void OnDisable()
    {
        this.Unfetch();
    }

}
