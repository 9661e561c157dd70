/*
 * Drags a prop and, on release, finds the nearest of the targets in PzObjList. A drop within
 * _distance of that target passes the prop, the target and two saved positions to
 * DragController.IsEnterShow. Any other drop calls DragController's initPosition and TzMute and
 * then sends the prop back to where it was at Start.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// 多动物配对-道具脚本
/// </summary>
public class DragByInterfaceMany : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    #region 字段

    [SerializeField]
    private Canvas canvas;
    private RectTransform rectTrans;
    private CanvasGroup canvasGroup;
    public List<Transform> PzObjList;
    public float _distance = 65f;
    private Vector3 iniPosition;
    private Vector3 iniPosition2;
    #endregion
    #region 生命周期

    void Start()
    {
        rectTrans = GetComponent<RectTransform>();
        canvasGroup = GetComponent<CanvasGroup>();
        // World position at Start, the place a missed drop returns to.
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
        canvasGroup.blocksRaycasts = false;
        canvasGroup.alpha = 0.35f;
        
        // Local position at the start of this drag, passed to DragController on both outcomes,
        // while iniPosition stays the Start position.
        iniPosition2= transform.localPosition;
    }
    #endregion
    #region OnDrag
    /// <summary>
    /// 拖拽过程
    /// </summary>
    /// <param name="eventData"></param>
    public void OnDrag(PointerEventData eventData)
    {
        // Same pixel-to-canvas conversion by the canvas scale factor as during any drag.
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
        // 2000 is the search cap, so targets farther away are never picked. With an empty
        // PzObjList, nearestDistance stays 2000, which fails the check below unless _distance is
        // at least 2000.
        float nearestDistance = 2000f;
        GameObject nearestObj = null;
        foreach (Transform ItemObj in PzObjList)
        {
            float distance = Vector3.Distance(transform.position, ItemObj.position);
            // The strict comparison keeps the first of equally near targets.
            if (nearestDistance > distance)
            {
                nearestDistance = distance;
                nearestObj = ItemObj.gameObject;
            }
        }
        // With the default 65, a prop 50 units from its nearest target calls IsEnterShow and one
        // 80 units away snaps back; nearestObj is set whenever this passes with a limit below the
        // 2000 cap.
        if (nearestDistance <= _distance)
        {
            DragController.Instance.IsEnterShow(gameObject, nearestObj, iniPosition, iniPosition2);
        }
        else
        {
            DragController.Instance.initPosition(iniPosition2);
            DragController.Instance.TzMute(gameObject);
            // DragController is called before the snap-back, so it sees the prop at its dropped
            // position.
            transform.position = iniPosition;
        }
    }
    #endregion
    #endregion
}
