/*
 * Fetches the version text from the server in a coroutine and reports through a callback whether
 * it differs from the app's version. Instance is whichever component ran Awake last. CheckVersion
 * needs an active object to start the coroutine.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Manager
{
    /// <summary>
    /// 版本检测：读取服务器的版本号，与当前版本不同则需要更新；读取失败按不需要更新处理
    /// </summary>
    public class UpdateVersionManager : MonoBehaviour
    {
        private static UpdateVersionManager instance;
        public static UpdateVersionManager Instance
        {
            get
            {
                return instance;
            }
        }

        private void Awake()
        {
            instance = this;
        }

        public void CheckVersion(Action<bool> callback)
        {
            StartCoroutine(GetVersion(callback));
        }

        private IEnumerator GetVersion(Action<bool> callback)
        {
            UnityWebRequest webRequest = UnityWebRequest.Get(PublicEntity.HTTP_SERVICE_VERSION);
            // The timeout is in seconds.
            webRequest.timeout = 30;
            yield return webRequest.SendWebRequest();
            bool needUpdate = false;
            if (webRequest.isHttpError || webRequest.isNetworkError)
            {
                Debug.Log("CheckVersion..." + webRequest.error);
            }
            else
            {
                // The comparison is exact after trimming, so a server text of "1.0" against an app
                // version of 1.0.0 counts as needing an update.
                needUpdate = webRequest.downloadHandler.text.Trim() != Application.version;
            }
            // The callback runs exactly once, with false after a failed request.
            callback(needUpdate);
        }
    }
}
