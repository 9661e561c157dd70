/*
 * Places a monkey object at a local position and destroys it one second after each InitData call.
 */
using UnityEngine;

namespace Assets.Script.Utils
{
    /// <summary>
    /// 练习环节的奖励：在按对的音符处出现，一秒后消失
    /// </summary>
    public class MonkeyUtil : MonoBehaviour
    {
        public void InitData(Vector3 localPosition)
        {
            transform.localPosition = localPosition;
            Destroy(gameObject, 1f);
        }
    }
}
