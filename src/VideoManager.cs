/*
 * Plays a video from a path on the VideoPlayer of its own object and ends the video step when the
 * return button is clicked. Awake records the instance and routes clicks of every button below it,
 * inactive ones included, to OnBtnsClick.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

/// <summary>
/// 视频环节：用VideoPlayer播放课的视频，返回按钮停止播放并返回
/// </summary>
public class VideoManager : MonoBehaviour
{
    private static VideoManager instance;
    public static VideoManager GetInstance
    {
        get
        {
            return instance;
        }
    }

    private VideoPlayer videoPlayer;

    private void Awake()
    {
        instance = this;
        videoPlayer = GetComponent<VideoPlayer>();
        Button[] btns = transform.GetComponentsInChildren<Button>(true);
        foreach (Button btn in btns)
        {
            EventTriggerListener.Get(btn.gameObject).onClick = OnBtnsClick;
        }
    }

    /// <summary>
    /// 播放视频
    /// </summary>
    /// <param name="url">视频文件路径</param>
    public void StartVideo(string url)
    {
        videoPlayer.url = url;
        videoPlayer.Play();
    }

    private void OnBtnsClick(GameObject gameObj)
    {
        switch (gameObj.name)
        {
            case "BtnReturnVideo":
                // Playback stops and the panel hides before control passes to LinkController's
                // return handler. Other button names do nothing.
                videoPlayer.Stop();
                gameObject.SetActive(false);
                LinkController.Instance.OnBtnReturn();
                break;
            default:
                break;
        }
    }
}
