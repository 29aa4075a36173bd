/*
 * Shows a turn banner for the hero or monster side by setting the child sprite's name, playing the
 * attached Animation and, one second later, hiding itself and raising OnFinish. Awake builds the
 * side-to-sprite table and hides the object, so nothing shows until Play or Prepare is called.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TurnAnimationModel : MonoBehaviour
{
    public enum Type
    {
        Hero,
        Monster,
    }

    Dictionary<Type, string> spriteNameMap;

    Animation animation;

    UISprite sprite;

    public event Action<TurnAnimationModel> OnFinish;

    public void Awake()
    {
        this.spriteNameMap = new Dictionary<Type, string>() {
            { Type.Hero, "player_turn"  },
            { Type.Monster, "enemy_turn" },
        };

        this.animation = GetComponent<Animation>();

        this.sprite = GetComponentInChildren<UISprite>();

        this.gameObject.SetActive(false);
    }

    public void Play(UnitType type)
    {
        // UnitType values other than Hero and Monster fall through and show nothing.
        switch (type)
        {
            case UnitType.Hero:
                this.Prepare(Type.Hero);
                break;
            case UnitType.Monster:
                this.Prepare(Type.Monster);
                break;
        }
    }

    public void Prepare(Type type)
    {
        this.gameObject.SetActive(true);

        if (this.spriteNameMap.ContainsKey(type))
        {
            this.sprite.spriteName = this.spriteNameMap[type];
        }

        this.animation.Play();

        // Finish fires after one second whatever the clip length; calling Prepare again before
        // then schedules a second Finish.
        Invoke("Finish", 1.0f);
    }

    private void Finish()
    {
        this.animation.Stop();
        this.gameObject.SetActive(false);

        if (this.OnFinish != null)
        {
            this.OnFinish(this);
        }
    }
}
