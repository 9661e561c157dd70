/*
 * Attaches at most one click listener per object and forwards each pointer click to a single
 * onClick delegate, passing the clicked object. Assigning onClick replaces any earlier handler,
 * and with none set a click does nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 按钮点击监听：Get取得（没有时添加）物体上的监听，点击时把该物体交给onClick
/// </summary>
public class EventTriggerListener : MonoBehaviour, IPointerClickHandler
{
    public delegate void VoidDelegate(GameObject go);
    public VoidDelegate onClick;

    public static EventTriggerListener Get(GameObject go)
    {
        EventTriggerListener listener = go.GetComponent<EventTriggerListener>();
        if (listener == null)
        {
            listener = go.AddComponent<EventTriggerListener>();
        }
        return listener;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (onClick != null)
        {
            onClick(gameObject);
        }
    }
}
