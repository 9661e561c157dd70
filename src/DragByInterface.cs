/*
 * Lets a UI element be dragged and, on release, sends it back to its starting world position
 * unless it ends within _distance world units of PzObj, in which case it stays where dropped.
 * While dragged, it is faded and lets pointer raycasts pass through it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public class DragByInterface : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    #region 字段
    [SerializeField]
    private Canvas canvas;
    private RectTransform rectTrans;
    private CanvasGroup canvasGroup;
    public float _distance = 265f;
    public Transform PzObj;
    private Vector3 iniPosition;

    #endregion
    #region 生命周期

    void Start()
    {
        rectTrans = GetComponent<RectTransform>();
        canvasGroup = GetComponent<CanvasGroup>();
        // Recorded once in Start, so every miss returns the element to where it was when Start
        // ran, not where the last drag began.
        iniPosition = transform.position;
    }
    #endregion
    #region 接口
    #region IBeginDragHandler
    /// <summary>
    /// 拖拽初始化
    /// </summary>
    /// <param name="eventData"></param>
    public void OnBeginDrag(PointerEventData eventData)
    {
        // With blocksRaycasts off, the pointer can reach objects beneath the dragged element.
        canvasGroup.blocksRaycasts = false;
        canvasGroup.alpha = 0.35f;
    }
    #endregion
    #region OnDrag
    /// <summary>
    /// 拖拽过程
    /// </summary>
    /// <param name="eventData"></param>
    public void OnDrag(PointerEventData eventData)
    {
        // eventData.delta is in screen pixels; dividing by the canvas scale factor converts it to
        // canvas units, so the element follows the pointer at any screen size.
        rectTrans.anchoredPosition += eventData.delta / canvas.scaleFactor;
    }
    #endregion
    #region OnEndDrag
    /// <summary>
    /// 拖拽结束
    /// </summary>
    /// <param name="eventData"></param>
    public void OnEndDrag(PointerEventData eventData)
    {
        canvasGroup.blocksRaycasts = true;
        canvasGroup.alpha = 1f;
        // Measured in world space; for example, a drop 300 units from PzObj exceeds the default
        // 265 and snaps back.
        float distance = Vector3.Distance(transform.position, PzObj.position);
        if (distance > _distance)
        {
            transform.position = iniPosition;
        }
    }
    #endregion
    #endregion
}
