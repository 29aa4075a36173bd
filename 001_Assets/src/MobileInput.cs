using UnityEngine;

/// <summary>
/// 画面タップの入力 (タッチとマウスのどちらでも)
/// </summary>
public static class MobileInput
{
    /// <summary>
    /// このフレームで画面に触れたか
    /// </summary>
    public static bool IsTapped
    {
        get
        {
            if (Input.GetMouseButtonDown(0))
            {
                return true;
            }
            foreach (Touch touch in Input.touches)
            {
                if (touch.phase == TouchPhase.Began)
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// 触れた画面上の位置
    /// </summary>
    private static Vector3 TapScreenPosition
    {
        get
        {
            foreach (Touch touch in Input.touches)
            {
                if (touch.phase == TouchPhase.Began)
                {
                    return new Vector3(touch.position.x, touch.position.y, 0f);
                }
            }
            return Input.mousePosition;
        }
    }

    /// <summary>
    /// 触れた位置の z = 0 平面上のワールド座標
    /// </summary>
    public static Vector2 ComputeTapPoint(Camera camera)
    {
        Ray ray = camera.ScreenPointToRay(TapScreenPosition);
        return PointOnPlane(ray, 0f);
    }

    /// <summary>
    /// touchId の指が触れてから今までの時間 (その指が触れていなければ 0)
    /// </summary>
    public static float GetTapDeltaTime(int touchId)
    {
        foreach (Touch touch in Input.touches)
        {
            if (touch.fingerId == touchId)
            {
                return touch.phase == TouchPhase.Began ? Time.deltaTime : 0f;
            }
        }
        return 0f;
    }

    /// <summary>
    /// このフレームで触れた位置にあるコライダーの T (親をさかのぼって探す)
    /// </summary>
    public static T GetTappedComponent<T>() where T : Component
    {
        return GetTappedComponent<T>(-1, Camera.main);
    }

    public static T GetTappedComponent<T>(LayerMask mask, Camera camera) where T : Component
    {
        if (camera == null || !IsTapped)
        {
            return null;
        }
        Ray ray = camera.ScreenPointToRay(TapScreenPosition);
        GameObject nearest = null;
        float nearestDistance = float.PositiveInfinity;

        foreach (Collider collider in Object.FindObjectsOfType<Collider>())
        {
            RaycastHit hit;
            if (IsInMask(collider.gameObject, mask) && collider.Raycast(ray, out hit, camera.farClipPlane) && hit.distance < nearestDistance)
            {
                nearest = collider.gameObject;
                nearestDistance = hit.distance;
            }
        }
        foreach (Collider2D collider in Object.FindObjectsOfType<Collider2D>())
        {
            if (!collider.enabled || !IsInMask(collider.gameObject, mask))
            {
                continue;
            }
            float z = collider.transform.position.z;
            Vector3 point = PointOnPlane(ray, z);
            float distance = Vector3.Distance(ray.origin, point);
            if (collider.OverlapPoint(point) && distance < nearestDistance)
            {
                nearest = collider.gameObject;
                nearestDistance = distance;
            }
        }

        return nearest == null ? null : NGUITools.FindInParents<T>(nearest);
    }

    private static bool IsInMask(GameObject gameObject, int mask)
    {
        return (mask & (1 << gameObject.layer)) != 0;
    }

    // ray が z の平面と交わる点 (平行なら ray の始点)
    private static Vector3 PointOnPlane(Ray ray, float z)
    {
        if (Mathf.Approximately(ray.direction.z, 0f))
        {
            return ray.origin;
        }
        float t = (z - ray.origin.z) / ray.direction.z;
        return ray.origin + ray.direction * t;
    }
}
