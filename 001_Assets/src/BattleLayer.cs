using UnityEngine;

// バトルレイヤ基底
public class BattleLayer : BattleUIBase
{
    // 変数 ==============
    [SerializeField] Camera mainCamera = null;
    
    // プロパティ =============
    public Camera MainCamera
    {
        get { return mainCamera; }
    }
}
