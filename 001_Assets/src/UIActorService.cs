/*
 * Creates UIActor objects from a resource prefab under a given NGUI parent; the component
 * registers itself as the static Instance in Awake.
 */
using UnityEngine;

public class UIActorService : MonoBehaviour
{
    // 외부 접근 가능하게 노출
    public static UIActorService Instance { get; set; }

    /// <summary>
    /// 초기화
    /// </summary>
    void Awake()
    {
        Instance = GetComponent<UIActorService>();
    }

    /// <summary>
    /// 유닛 가져오기
    /// </summary>
    public UIActor Create(Unit unit, GameObject parent)
    {
        return Create(unit, parent, UIActor.DEFAULT_RENDER_QUEUE);
    }

    /// <summary>
    /// 유닛 가져오기
    /// </summary>
    public UIActor Create(Unit unit, GameObject parent, int renderQueue)
    {
        // The prefab is loaded on every call; each new child is named UnitMotion and gets the unit
        // and render queue through UIActor.Prepare.
        GameObject actorPrefab = Resources.Load<GameObject>("MyPage/Prefabs/UIActor");
        GameObject actorObj = NGUITools.AddChild(parent, actorPrefab);
        actorObj.name = "UnitMotion";
        UIActor actor = actorObj.GetComponent<UIActor>();
        actor.Prepare(unit, renderQueue);
        return actor;
    }
}
