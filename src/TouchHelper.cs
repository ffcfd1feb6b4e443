/*
 * Turns Unity's per-frame touch list into down, drag and up events by comparing it with the
 * previous frame's touches keyed by finger id. Main subscribes to OnTouchDown through the static
 * Instance set in Awake.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TouchHelper : MonoBehaviour
{
    public event Action<Vector2, int> OnDrag;
    public event Action<Vector2, int> OnTouchDown;
    public event Action<Vector2, int> OnTouchUp;

    /// <summary>
    /// Holds the previous frame's touches by fingerId and is replaced by the new set at the end of
    /// each Update.
    /// </summary>
    Dictionary<int, Touch> touches;

    static TouchHelper instance;

    public static TouchHelper Instance {
        get { return TouchHelper.instance; }
    }

    void Awake() {
        TouchHelper.instance = this;
        touches = new Dictionary<int, Touch>(); // fingers
    }

    void Update() {
        Dictionary<int, Touch> newTouches = new Dictionary<int, Touch>();

        // Checks each current finger against the previous frame. A finger new this frame fires
        // only OnTouchDown, since OnDrag needs it to have been seen before and to have moved.
        foreach (var item in Input.touches) {
            newTouches.Add(item.fingerId, item);

            // new touch
            if (!touches.ContainsKey(item.fingerId)) {
                if (OnTouchDown != null) {
                    OnTouchDown.Invoke(item.position, item.fingerId);
                }
            }

            // was before
            if (touches.ContainsKey(item.fingerId)) {
                if (item.deltaPosition.magnitude > 0) {
                    if (OnDrag != null) {
                        OnDrag.Invoke(item.position, item.fingerId);
                    }
                }
            }
        }

        // Fingers present last frame but gone now fire OnTouchUp with their last known position.
        foreach (var item in touches) {
            if (GetTouchByFinger(Input.touches, item.Key) < 0) {
                if (OnTouchUp != null) {
                    OnTouchUp.Invoke(item.Value.position, item.Value.fingerId);
                }
            }
        }

        touches = newTouches;
    }

    private int GetTouchByFinger(Touch[] array, int fingerId) {
        for (int i = 0; i < array.Length; i++) {
            if (array[i].fingerId == fingerId) {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Flips y between screen space, with its origin bottom-left, and GUI space, with its origin
    /// top-left: at height 1080, y 100 becomes 980.
    /// </summary>
    public static Vector2 MouseToGUIPosition(Vector2 pos) {
        return new Vector2(pos.x, Screen.height - pos.y);
    }
}
