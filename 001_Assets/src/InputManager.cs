using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 画面操作の代行 (自動操作で、名前をつけた場所の操作を差し込む)
/// </summary>
public class InputManager : Singleton<InputManager>
{
    /// <summary>
    /// 代行する操作
    /// </summary>
    public enum MockAction
    {
        Tap,
    }

    private readonly Dictionary<string, Action<MockAction>> alphaInputs = new Dictionary<string, Action<MockAction>>();

    /// <summary>
    /// name の場所の操作を action で行えるように登録する (同じ名前は置き換え)
    /// </summary>
    public void AlphaInput(string name, Action<MockAction> action)
    {
        alphaInputs[name] = action;
    }
}

public static class MockActionExtensions
{
    /// <summary>
    /// オブジェクトに代行の操作を送る (Tap は押す・離す・クリック)
    /// </summary>
    public static void PlayMockAction(this GameObject gameObject, InputManager.MockAction action)
    {
        switch (action)
        {
            case InputManager.MockAction.Tap:
                gameObject.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
                gameObject.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
                gameObject.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
                break;
        }
    }
}
