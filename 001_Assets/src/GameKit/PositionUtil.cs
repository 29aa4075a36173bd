using UnityEngine;

namespace GameKit
{
    public static class PositionUtil
    {
        /// <summary>
        /// ワールド座標を、親オブジェクトのローカル座標に変換する
        /// </summary>
        public static Vector3 ConvertPositionWorldToLocal(Vector3 worldPosition, GameObject parent)
        {
            return parent.transform.InverseTransformPoint(worldPosition);
        }
    }
}
