using UnityEngine;

public static class CameraExtensions
{
    /// <summary>
    /// sourceCamera に映っているワールド座標を、このカメラで同じ画面位置に見えるワールド座標にする (z は 0)
    /// </summary>
    public static Vector3 WorldToCameraPoint(this Camera camera, Vector3 position, Camera sourceCamera)
    {
        Vector3 viewportPoint = sourceCamera.WorldToViewportPoint(position);
        Vector3 point = camera.ViewportToWorldPoint(viewportPoint);
        point.z = 0f;
        return point;
    }
}
