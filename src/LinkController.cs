/*
 * Holds three child panels taken by child order 0, 1 and 2 (video, practice and drag) and shows
 * only the one chosen by a section number. The practice and drag panels call OnBtnReturn to hide
 * this whole object.
 */
using Assets.Script.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
public class LinkController : MonoBehaviour
{
    private static LinkController instance;

    private GameObject VideoObj;
    private GameObject PracticeObj;
    private GameObject DragObj;
    private int curClickHj;

    public static LinkController Instance
    {
        get
        {
            return instance;
        }
    }

    void Awake()
    {
        instance = this;
        curClickHj = -1;
        VideoObj = transform.GetChild(0).gameObject;
        PracticeObj = transform.GetChild(1).gameObject;
        DragObj = transform.GetChild(2).gameObject;

    }

    /// <summary>
    /// The section arrives as text: "" and "0" are logged and ignored, while other values go
    /// through int.Parse, which throws on non-numeric text.
    /// </summary>
    public void InitData(string  _indexHj)
    {
        if (_indexHj != "" && _indexHj != "0")
        {
            int index = int.Parse(_indexHj);
            OnClickHJ(index, 1);
        }
        else
        {
          Debug.Log("点击环节参数出错_indexHj:" + _indexHj);
        }
    }

    public void OnBtnReturn()
    {
        curClickHj = -1;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// All panels are hidden first so at most one shows; a number other than 1, 2 or 3 leaves all
    /// hidden but is still stored in curClickHj.
    /// </summary>
    private void OnClickHJ(int _indexHj, int _flag)
    {
        curClickHj = _indexHj;
        VideoObj.SetActive(false);
        PracticeObj.SetActive(false);
        DragObj.SetActive(false);
        switch (_indexHj)
        {
            case 1:
                {
                  string videoPic=   CourseManager.Instance.GetVideoPic();
                    string urlStr = CourseManager.Instance.GetVideoUrl(videoPic);
                    VideoObj.SetActive(true);
                    VideoManager.GetInstance.StartVideo(urlStr);
                }
                break;
            case 2:
                PracticeObj.SetActive(true);
                break;
            case 3:
                DragObj.SetActive(true);
                break;
            default:
                break;
        }


    }
}
