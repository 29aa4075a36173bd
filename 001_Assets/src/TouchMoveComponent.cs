/*
 * Tracks whether any of a set of UI objects is being pressed. Each Update marks the state Down
 * only when MobileInput reports a tap and UICamera reports one of the registered objects, or any
 * of their descendants, as pressed. On the frame the state switches from Up to Down, it records
 * the tap point. It then runs UpdateHook for subclasses and raises onUpdate. Prepare must supply
 * the object list before the first Update, because the check iterates it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GameKit;

public class TouchMoveComponent : MonoBehaviour
{
    public enum TouchState {
        Up = 0,
        Down = 1,
    }

    public event Action onUpdate;
    
    public List<GameObject> touchReceivedObjects = null;

    public Camera BaseCamera { get; set; }

    protected TouchState touchStatus;
    protected TouchState lastTouchStatus;
    /// <summary>
    /// Written only on the Up to Down transition, so it keeps the press start point while the press
    /// is held.
    /// </summary>
    protected Vector3 pressedPosition;
    
    /// <summary>
    /// The setter shifts the previous value into lastTouchStatus. Update sets it once per frame, so
    /// IsTouchChanged compares consecutive frames.
    /// </summary>
    public TouchState TouchStatus {
        get { return this.touchStatus; }
        set {
            this.lastTouchStatus = this.touchStatus;
            this.touchStatus = value;
        }
    }
    
    public bool IsTouchChanged {
        get { return this.TouchStatus != this.lastTouchStatus; }
    }
    
    public bool IsPressed {
        get { return this.TouchStatus == TouchState.Down; }
    }
    
    public bool IsReleased {
        get { return this.TouchStatus == TouchState.Up; }
    }

    public virtual void Prepare(List<GameObject> touchReceivedObjects) {
        // Uses Camera.main as the base camera for tap points.
        this.Prepare(touchReceivedObjects, Camera.main);
    }

    public virtual void Prepare(List<GameObject> touchReceivedObjects, Camera baseCamera) {
        this.touchReceivedObjects = touchReceivedObjects;
        this.BaseCamera = baseCamera;
    }

    public void Update() {
        this.TouchStatus = this.GetTouchStatus();

        if (this.IsTouchChanged && this.IsPressed) {
            // This runs only on the press edge, for example Up last frame and Down this frame.
            this.pressedPosition = this.GetTouchPoint();
        }
        
        OnUpdate();
    }

    public void OnUpdate() {
        UpdateHook();
        
        if (onUpdate != null) {
            onUpdate();
        }
    }

    protected virtual void UpdateHook()
    {
    }

    public Vector3 GetTouchPoint() {
        Vector2 point = MobileInput.ComputeTapPoint(this.BaseCamera);
        // Wraps the 2D tap point in a Vector3 with z fixed at 0.
        return new Vector3(point.x, point.y, 0);
    }
    
    private TouchState GetTouchStatus() {
        bool isTouchBegan = MobileInput.IsTapped && this.TouchesOnObject();
        return isTouchBegan ? TouchState.Down : TouchState.Up;
    }
    
    private bool TouchesOnObject() {
        foreach (var gameObject in this.touchReceivedObjects) {
            if (this.TouchesOnObjectCore(gameObject.transform)) {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Depth-first search through the transform hierarchy. It stops at the first pressed object
    /// found.
    /// </summary>
    private bool TouchesOnObjectCore(Transform targetTransform) {
        if (UICamera.IsPressed(targetTransform.gameObject)) {
            return true;
        }

        if (0 < targetTransform.childCount) {
            for (var i = 0; i < targetTransform.childCount; i++) {
                Transform childTransform = targetTransform.GetChild(i);
                if (this.TouchesOnObjectCore(childTransform)) {
                    return true;
                }
            }
        }

        return false;
    }
}
