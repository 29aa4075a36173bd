using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 数をスプライトの数字で出す(1桁に1枚、digitTemplateの複製を左から並べる)
/// </summary>
public class SpriteNumbers : MonoBehaviour
{
    [SerializeField]
    UISprite digitTemplate;

    // 数字nのスプライト名
    [SerializeField]
    string spriteNameFormat = "{0}";

    [SerializeField]
    float digitWidth = 40f;

    List<UISprite> digitSprites = new List<UISprite>();

    /// <summary>
    /// amountを出す。alignCenterなら桁の並びをこのオブジェクトの中央にそろえる(でなければ左端から)
    /// </summary>
    public void SetAmount(int amount, bool alignCenter)
    {
        string digits = Mathf.Max(amount, 0).ToString();

        digitTemplate.gameObject.SetActive(false);
        while (digitSprites.Count < digits.Length)
        {
            var digitObject = NGUITools.AddChild(gameObject, digitTemplate.gameObject);
            digitObject.name = "Digit" + digitSprites.Count;
            digitSprites.Add(digitObject.GetComponent<UISprite>());
        }

        float left = alignCenter ? -(digits.Length - 1) * digitWidth / 2f : 0f;
        for (int i = 0; i < digitSprites.Count; i++)
        {
            var sprite = digitSprites[i];
            bool used = i < digits.Length;
            sprite.gameObject.SetActive(used);
            if (used)
            {
                sprite.spriteName = string.Format(spriteNameFormat, digits[i]);
                sprite.transform.localPosition = new Vector3(left + i * digitWidth, 0f, 0f);
            }
        }
    }
}
