/*
 * Implements Unity's pointer enter and exit handlers with empty bodies, so the object receives
 * hover events but neither one changes anything; Start is empty too.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PointerUIChange : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    #region 生命周期

    void Start()
    {

    }
    #endregion
    #region 接口
    #region IPointerEnterHandler
    /// <summary>
    /// 鼠标移动到该对象
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerEnter(PointerEventData eventData)
    {
        
    }
    #endregion
    #region IPointerExitHandler
    /// <summary>
    /// 鼠标离开该对象
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerExit(PointerEventData eventData)
    {
    
    }
    #endregion
    #endregion
}
