/*
 * Drives a download panel with six volume entries, each backed by a list of files and one row in
 * contentList at the same index. OnEnable fetches the six lists again from CourseManager, and
 * OnChangeState paints each row. A button named BtnDown_n goes through OnClickDown and downTishi,
 * which check the volume's activation state, and then reaches DownRes. DownRes queues the files,
 * and the DownLoadRes coroutine fetches them one at a time through AssetDataManager, polling the
 * shared allprogress dictionary to paint a percentage on the clicked row. The isDown flag is set
 * when the coroutine starts and cleared in DownComplete; while it is set, the panel cannot be
 * closed and no second download can start.
 */
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class DownController : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so Instance returns null until then.
    /// </summary>
    private static DownController instance;
    public static DownController Instance
    {
        get
        {
            return instance;
        }
    }
    private bool isDown = false;//是否正在下载

    /// <summary>
    /// The lists at positions 0 to 5 here match contentList rows 0 to 5 and the button suffixes 0
    /// to 5; OnEnable replaces them every time.
    /// </summary>
    public List<FileEntity> qd1DataList;
    public List<FileEntity> qd2DataList;
    public List<FileEntity> ylc1DataList;
    public List<FileEntity> ylc2DataList;
    public List<FileEntity> ylc3DataList;
    public List<FileEntity> ylc4DataList;

    private string serverFilePath;//服务器文件地址
    private string serverVideoFilePath;//服务器视频文件地址
    private string saveFilePath;//保存的文件地址

    public List<Transform> contentList;
    /// <summary>
    /// OnChangeState also reads index 2, so this list needs at least three sprites.
    /// </summary>
    public List<Sprite> kuangList;     //"底框-已下载","底框-未下载"
    public List<Sprite> downStateList; //"已下载","未下载"


    private void Awake()
    {
        instance = this;
        // Passing true includes inactive buttons, so every button under the panel is routed to
        // OnBtnsClick, even one hidden when Awake runs.
        Button[] btns = this.transform.GetComponentsInChildren<Button>(true);
        foreach (Button btn in btns)
        {
            EventTriggerListener.Get(btn.gameObject).onClick = OnBtnsClick;
        }

        isDown = false;

        qd1DataList = new List<FileEntity>();
        qd2DataList = new List<FileEntity>();
        ylc1DataList = new List<FileEntity>();
        ylc2DataList = new List<FileEntity>();
        ylc3DataList = new List<FileEntity>();
        ylc4DataList = new List<FileEntity>();
        serverFilePath = PublicEntity.HTTP_SERVICE_RES_URL;
        serverVideoFilePath = PublicEntity.HTTP_SERVICE_RES_VIDEO_URL;
        saveFilePath = PublicEntity.APP_PATH + PublicEntity.SAVE_URL;

        // This must exist before DownRes writes into it; entries are keyed by AB_NAME.
        allprogress = new Dictionary<string, float>();
    }

    private void OnEnable()
    {
        // Clear empties the previous list object before the field is pointed at the newly returned
        // list.
        qd1DataList.Clear();
        qd1DataList = CourseManager.Instance.IsDownRes("A");//获取全册1
        qd2DataList.Clear();
        qd2DataList = CourseManager.Instance.IsDownRes("B");//获取全册2

        ylc1DataList.Clear();
        ylc1DataList = CourseManager.Instance.IsDownRes("C");//遇龙册1
        ylc2DataList.Clear();
        ylc2DataList = CourseManager.Instance.IsDownRes("D");//遇龙册2
        ylc3DataList.Clear();
        ylc3DataList = CourseManager.Instance.IsDownRes("E");//遇龙册3
        ylc4DataList.Clear();
        ylc4DataList = CourseManager.Instance.IsDownRes("F");//遇龙册4

        // Reset so that no row is treated as the active download until a download button sets it
        // again.
        clickIndex = -1;
        OnChangeState();
    }

    /// <summary>
    /// 刷新下载状态
    /// </summary>
    private void OnChangeState()
    {
        // A non-empty list means the volume still has files to fetch, as downTishi also treats it.
        // That row gets frame sprite 2 and shows only child 3 of its state group. An empty or null
        // list gets frame 0, with child 1 set to the second state sprite. The same two branches
        // repeat for rows 1 to 5.
        if (qd1DataList != null && qd1DataList.Count > 0)
        {
            contentList[0].GetComponent<Image>().sprite = kuangList[2];
            contentList[0].GetChild(1).GetChild(0).gameObject.SetActive(false);
            contentList[0].GetChild(1).GetChild(1).gameObject.SetActive(false);
            contentList[0].GetChild(1).GetChild(2).gameObject.SetActive(false);
            contentList[0].GetChild(1).GetChild(3).gameObject.SetActive(true);
        }
        else
        {
            contentList[0].GetComponent<Image>().sprite = kuangList[0];
            contentList[0].GetChild(1).GetChild(0).gameObject.SetActive(false);
            contentList[0].GetChild(1).GetChild(1).GetComponent<Image>().sprite = downStateList[1];
            contentList[0].GetChild(1).GetChild(1).gameObject.SetActive(true);
            contentList[0].GetChild(1).GetChild(2).gameObject.SetActive(false);
            contentList[0].GetChild(1).GetChild(3).gameObject.SetActive(false);
        }

        if (qd2DataList != null && qd2DataList.Count > 0)
        {
            contentList[1].GetComponent<Image>().sprite = kuangList[2];
            contentList[1].GetChild(1).GetChild(0).gameObject.SetActive(false);
            contentList[1].GetChild(1).GetChild(1).gameObject.SetActive(false);
            contentList[1].GetChild(1).GetChild(2).gameObject.SetActive(false);
            contentList[1].GetChild(1).GetChild(3).gameObject.SetActive(true);
        }
        else
        {
            contentList[1].GetComponent<Image>().sprite = kuangList[0];
            contentList[1].GetChild(1).GetChild(0).gameObject.SetActive(false);
            contentList[1].GetChild(1).GetChild(1).GetComponent<Image>().sprite = downStateList[1];
            contentList[1].GetChild(1).GetChild(1).gameObject.SetActive(true);
            contentList[1].GetChild(1).GetChild(2).gameObject.SetActive(false);
            contentList[1].GetChild(1).GetChild(3).gameObject.SetActive(false);
        }

        if (ylc1DataList != null && ylc1DataList.Count > 0)
        {
            contentList[2].GetComponent<Image>().sprite = kuangList[2];
            contentList[2].GetChild(1).GetChild(0).gameObject.SetActive(false);
            contentList[2].GetChild(1).GetChild(1).gameObject.SetActive(false);
            contentList[2].GetChild(1).GetChild(2).gameObject.SetActive(false);
            contentList[2].GetChild(1).GetChild(3).gameObject.SetActive(true);
        }
        else
        {
            contentList[2].GetComponent<Image>().sprite = kuangList[0];
            contentList[2].GetChild(1).GetChild(0).gameObject.SetActive(false);
            contentList[2].GetChild(1).GetChild(1).GetComponent<Image>().sprite = downStateList[1];
            contentList[2].GetChild(1).GetChild(1).gameObject.SetActive(true);
            contentList[2].GetChild(1).GetChild(2).gameObject.SetActive(false);
            contentList[2].GetChild(1).GetChild(3).gameObject.SetActive(false);
        }

        if (ylc2DataList != null && ylc2DataList.Count > 0)
        {
            contentList[3].GetComponent<Image>().sprite = kuangList[2];
            contentList[3].GetChild(1).GetChild(0).gameObject.SetActive(false);
            contentList[3].GetChild(1).GetChild(1).gameObject.SetActive(false);
            contentList[3].GetChild(1).GetChild(2).gameObject.SetActive(false);
            contentList[3].GetChild(1).GetChild(3).gameObject.SetActive(true);
        }
        else
        {
            contentList[3].GetComponent<Image>().sprite = kuangList[0];
            contentList[3].GetChild(1).GetChild(0).gameObject.SetActive(false);
            contentList[3].GetChild(1).GetChild(1).GetComponent<Image>().sprite = downStateList[1];
            contentList[3].GetChild(1).GetChild(1).gameObject.SetActive(true);
            contentList[3].GetChild(1).GetChild(2).gameObject.SetActive(false);
            contentList[3].GetChild(1).GetChild(3).gameObject.SetActive(false);
        }

        if (ylc3DataList != null && ylc3DataList.Count > 0)
        {
            contentList[4].GetComponent<Image>().sprite = kuangList[2];
            contentList[4].GetChild(1).GetChild(0).gameObject.SetActive(false);
            contentList[4].GetChild(1).GetChild(1).gameObject.SetActive(false);
            contentList[4].GetChild(1).GetChild(2).gameObject.SetActive(false);
            contentList[4].GetChild(1).GetChild(3).gameObject.SetActive(true);
        }
        else
        {
            contentList[4].GetComponent<Image>().sprite = kuangList[0];
            contentList[4].GetChild(1).GetChild(0).gameObject.SetActive(false);
            contentList[4].GetChild(1).GetChild(1).GetComponent<Image>().sprite = downStateList[1];
            contentList[4].GetChild(1).GetChild(1).gameObject.SetActive(true);
            contentList[4].GetChild(1).GetChild(2).gameObject.SetActive(false);
            contentList[4].GetChild(1).GetChild(3).gameObject.SetActive(false);
        }

        if (ylc4DataList != null && ylc4DataList.Count > 0)
        {
            contentList[5].GetComponent<Image>().sprite = kuangList[2];
            contentList[5].GetChild(1).GetChild(0).gameObject.SetActive(false);
            contentList[5].GetChild(1).GetChild(1).gameObject.SetActive(false);
            contentList[5].GetChild(1).GetChild(2).gameObject.SetActive(false);
            contentList[5].GetChild(1).GetChild(3).gameObject.SetActive(true);
        }
        else
        {
            contentList[5].GetComponent<Image>().sprite = kuangList[0];
            contentList[5].GetChild(1).GetChild(0).gameObject.SetActive(false);
            contentList[5].GetChild(1).GetChild(1).GetComponent<Image>().sprite = downStateList[1];
            contentList[5].GetChild(1).GetChild(1).gameObject.SetActive(true);
            contentList[5].GetChild(1).GetChild(2).gameObject.SetActive(false);
            contentList[5].GetChild(1).GetChild(3).gameObject.SetActive(false);
        }
    }

    private void Start()
    {

    }

    private void OnBtnsClick(GameObject gameObj)
    {
        // The close button is matched first because its name also contains BtnDown. Closing is
        // refused while a download is running.
        switch (gameObj.name)
        {
            case "BtnDownClose":
                if (isDown)
                {
                    PublicUtils.ShowAndroidToastMessage("下载中,请稍等!");
                    return;
                }
                else
                {
                    this.gameObject.SetActive(false);
                }
                return;
        }
        string buttonName = gameObj.name;
        if (buttonName.IndexOf("BtnDown") > -1)
        {
            // Takes the text after the last underscore. For example, BtnDown_3 gives 3, which
            // selects ylc2DataList and row 3.
            string downIndex = buttonName.Substring(buttonName.LastIndexOf("_") + 1);
            OnClickDown(downIndex);
        }

    }
    /// <summary>
    /// Delay in seconds between the queue emptying and DownComplete running; isDown stays true
    /// during this time.
    /// </summary>
    private float stoptime = 0.8f;//停止时长

    /// <summary>
    /// 点击下载
    /// </summary>
    /// <param name="downIndex"></param>
    private void OnClickDown(string downIndex)
    {
        // A suffix other than 0 to 5 matches no case and does nothing.
        switch (downIndex)
        {
            case "0":
                {
                    //全1
                    downTishi(qd1DataList, ExpiredUtils.isOpenQd1, downIndex);
                }
                break;
            case "1":
                {
                    //全2
                    downTishi(qd2DataList, ExpiredUtils.isOpenQd2, downIndex);
                }
                break;
            case "2":
                {
                    //遇见龙册1
                    downTishi(ylc1DataList, ExpiredUtils.isOpenYlc1, downIndex);
                }
                break;
            case "3":
                {
                    //遇见龙册2
                    downTishi(ylc2DataList, ExpiredUtils.isOpenYlc2, downIndex);
                }
                break;
            case "4":
                {
                    //遇见龙册3
                    downTishi(ylc3DataList, ExpiredUtils.isOpenYlc3, downIndex);
                }
                break;
            case "5":
                {
                    //遇见龙册4
                    downTishi(ylc4DataList, ExpiredUtils.isOpenYlc4, downIndex);
                }
                break;
        }

    }

    /// <summary>
    /// 防止有资源未下载完成
    /// </summary>
    private void downTishi(List<FileEntity> downResList, int OpenState, string clickType)
    {
        // State 0 (not activated) and state 2 (expired) only show a toast. Only state 1 can start
        // a download, and any other value does nothing.
        if (OpenState == 0)
        {
            PublicUtils.ShowAndroidToastMessage("该册未激活,请到个人中心激活!");
        }
        else if (OpenState == 1)
        {
            if (downResList != null && downResList.Count > 0)
            {
                // isDown is checked here as well as on the close button, so a second volume cannot
                // be queued while the coroutine is still draining the queue.
                if (isDown)
                {
                    PublicUtils.ShowAndroidToastMessage("有资源正在下载，请稍等...!");
                }
                else
                {
                    DownRes(downResList, clickType);
                }
            }
            else
            {
                PublicUtils.ShowAndroidToastMessage("已无资源下载!");
            }
        }
        else if (OpenState == 2)
        {
            PublicUtils.ShowAndroidToastMessage("该册已过期,请到个人中心激活!");
        }
    }

    #region 下载资源

    private int clickIndex = -1;

    /// <summary>
    /// 下载 必须选择课文后
    /// </summary>
    public void DownRes(List<FileEntity> _resDataList, string clickType)
    {
        // sum is the size of this batch only and sets each file's share of the overall percentage.
        // Each file's progress starts at 0, and a repeated AB_NAME shares one entry.
        if (_resDataList != null && _resDataList.Count > 0)
        {
            sum = _resDataList.Count;
            foreach (var item in _resDataList)
            {
                allprogress[item.AB_NAME] = 0;
                DownQue.Enqueue(item);
            }
        }
        try
        {
            // The row index comes from the button suffix. If parsing fails, the error is logged
            // and clickIndex keeps the value it had before.
            clickIndex = int.Parse(clickType);
        }
        catch (Exception exc)
        {

            Debug.Log("DownRes...clickType=" + clickType + ";isError:" + exc.Message);
        }
        // isDown is raised before the coroutine starts. StartCoroutine with a string needs the
        // name to match DownLoadRes exactly.
        if (DownQue != null && DownQue.Count > 0)
        {
            isDown = true;
            StartCoroutine("DownLoadRes");
        }
    }
    /// <summary>
    /// DownRes fills this queue and DownLoadRes drains it.
    /// </summary>
    private Queue<FileEntity> DownQue = new Queue<FileEntity>();//下载队列

    public Dictionary<string, float> allprogress;//下载进度
    private long totalLength;
    private int sum;//资源总数量
    private int _index = 0;
    private FileEntity fileEntitys;

    //协程 下载
    IEnumerator DownLoadRes()
    {
        _index = 1;
        // Each file's share of the whole bar; with a sum of 4, each file counts for 0.25.
        float avgprogress = 1f / sum;
        while (DownQue.Count > 0)
        {
            FileEntity fileEntity = DownQue.Dequeue();

            string msg = "";
            string fileName = fileEntity.AB_NAME; //资源名称

            string SerFilePath = serverFilePath + fileName; //设置远程服务器上文件的路径
            //判断是否视频
            string extension = Path.GetExtension(fileName);
            // Files ending in .mp4 come from the video address and all others from the resource
            // address, with the file name appended in both cases.
            if (extension == ".mp4")
            {
                SerFilePath = serverVideoFilePath + fileName;
            }

            totalLength = AssetDataManager.GetInstance.GetLength(SerFilePath);//判断服务端是否存在该文件

            // A length of zero or less means the server has no such file, so the file is logged
            // and skipped. _index still advances, so later files keep their place in the
            // percentage.
            if (totalLength > 0)//存在该文件
            {
                AssetDataManager.GetInstance.UpdateMenuRes(SerFilePath, saveFilePath, fileName, totalLength);

                // Waits frame by frame while this file's entry is strictly between 0 and 1.
                // Nothing in this class raises the entry above 0, so the value comes from outside
                // the class. If the entry is still 0 right after the request, the loop moves
                // straight on to the next file.
                while (allprogress[fileEntity.AB_NAME] != 0 && allprogress[fileEntity.AB_NAME] < 1)
                {
                    // Adds the completed files to this file's part, rounds to four places, then
                    // scales to a percentage. With a sum of 4, _index of 2 and progress of 0.5,
                    // this gives 0.25 + 0.125 = 0.375, shown as 37.5%.
                    msg = (Math.Round(avgprogress * (_index - 1) + (allprogress[fileEntity.AB_NAME] / sum), 4) * 100) + "%";
                    OnChangeDownLoading(msg);
                    yield return null;
                }
            }
            else
            {
                Debug.Log("服务器资源:" + fileName + ";不存在！");
            }
            _index = _index + 1;
        }
        // Invoke by name calls DownComplete after stoptime seconds rather than at once.
        Invoke("DownComplete", stoptime);
    }

    public void DownComplete()
    {
        // isDown is cleared here rather than in the coroutine, so closing and new downloads stay
        // blocked until the delay ends.
        isDown = false;

        // Repaints the clicked row with the same frame and state sprites as the empty-list branch
        // of OnChangeState.
        contentList[clickIndex].GetComponent<Image>().sprite = kuangList[0];
        contentList[clickIndex].GetChild(1).GetChild(0).gameObject.SetActive(false);
        contentList[clickIndex].GetChild(1).GetChild(1).GetComponent<Image>().sprite = downStateList[1];
        contentList[clickIndex].GetChild(1).GetChild(1).gameObject.SetActive(true);
        contentList[clickIndex].GetChild(1).GetChild(2).gameObject.SetActive(false);
        contentList[clickIndex].GetChild(1).GetChild(3).gameObject.SetActive(false);
    }


    /// <summary>
    /// 改变当前课文ui
    /// </summary>
    /// <param name="msg"></param>
    private void OnChangeDownLoading(string msg)
    {
        // Called each frame while a file is in progress. It shows frame sprite 1, child 0, the
        // first state sprite and the percentage text in child 2, and hides child 3.
        contentList[clickIndex].GetComponent<Image>().sprite = kuangList[1];
        contentList[clickIndex].GetChild(1).GetChild(0).gameObject.SetActive(true);
        contentList[clickIndex].GetChild(1).GetChild(1).GetComponent<Image>().sprite = downStateList[0];
        contentList[clickIndex].GetChild(1).GetChild(1).gameObject.SetActive(true);
        contentList[clickIndex].GetChild(1).GetChild(2).GetComponent<Text>().text = msg;
        contentList[clickIndex].GetChild(1).GetChild(2).gameObject.SetActive(true);
        contentList[clickIndex].GetChild(1).GetChild(3).gameObject.SetActive(false);
    }

    #endregion

}
