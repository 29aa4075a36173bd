/*
 * Makes this object follow a target every Update. It converts the target's world position into the
 * local space of this object's parent, adds positionDiff, and writes the result as localPosition
 * with z set to 0. For example, target (10, 20) in parent space with diff (0, 5) gives (10, 25,
 * 0). It optionally copies the target's local scale and local rotation. It does nothing until Bind
 * is called, and it requires this object to have a parent.
 */
using UniLinq;
using UnityEngine;

public class TransformBinder : MonoBehaviour
{
    private Transform target;

    public Vector2 positionDiff = Vector2.zero;

    public bool isScaleEnable = false;
    public bool isRotationEnable = false;

    public void Bind(GameObject targetGameObject)
    {
        // Also resets positionDiff to zero, replacing any value set in the inspector.
        this.Bind(targetGameObject, Vector2.zero);
    }

    public void Bind(GameObject targetGameObject, Vector2 positionDiff)
    {
        this.target = targetGameObject.transform;
        this.positionDiff = positionDiff;
    }

    private void Update()
    {
        if (this.target == null) { return; }

        var position = GameKit.PositionUtil.ConvertPositionWorldToLocal(
            target.position,
            this.gameObject.transform.parent.gameObject);
        this.gameObject.transform.localPosition = new Vector3(
            position.x + positionDiff.x,
            position.y + positionDiff.y,
            0f);

        if (isScaleEnable)
            this.gameObject.transform.localScale = this.target.localScale;
        if (isRotationEnable)
            this.gameObject.transform.localRotation = this.target.localRotation;
    }
}
