using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 多动物配对-接口脚本，
/// </summary>
public class EnterKeyEvent : MonoBehaviour
{
}
