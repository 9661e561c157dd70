/*
 * Downloads a list of server files into local storage one after another, shows the progress in a
 * panel with a slider and text, then opens either the course list or a course link. DownRes sets
 * each file's entry in allprogress to 0, queues the file and starts the DownLoadRes coroutine. For
 * each file, the coroutine asks AssetDataManager for the size and starts the download. It then
 * polls the file's entry in allprogress while that value lies between 0 and 1. Awake sets the
 * single instance exposed through Instance.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using System;
using System.IO;
using System.Collections.Generic;
using AssetBundleEntity = System.Collections.Generic.KeyValuePair<string, UnityEngine.AssetBundleCreateRequest>;
using System.Security.Cryptography;
using LitJson;

public class ResUpdateManager : MonoBehaviour
{
    static ResUpdateManager instance;
    public static ResUpdateManager Instance
    {
        get
        {
            return instance;
        }
    }
    #region 以下四个变量通过Inspector面板的方式手动进行关联
    /// <summary>
    /// 显示更新进度条
    /// </summary>
    public Slider downSlider;
    public GameObject downPanel;
    public Text txt;
    public Text sliderNum;

    /// <summary>
    /// 服务器资源目录
    /// </summary>
    private string serverFilePath;

    private string serverVideoFilePath;

    //本地存储资源目录
    private string saveFilePath;

    /// <summary>
    /// 当前下载进度
    /// </summary>
    public Dictionary<string, float> allprogress;

    //当前需要下载的资源
    private long totalLength;
    //私有变量
    int sum;
    int _index;

    //返回响应的资源
    List<FileEntity> resDataList;
    FileEntity fileEntitys;
    //0：其他界面下载    1:链接页面下载
    int DownFlag;
    float stoptime = 0.8f;
   

    #endregion
    // Use this for initialization
    void Awake()
    {
        // Instance refers to the most recently awoken object. The paths are read here, so the
        // PublicEntity values must already be set when this object wakes.
        instance = this;
       
            //服务器资源目录
            serverFilePath = PublicEntity.HTTP_SERVICE_RES_URL;
            //视频资源目录
            serverVideoFilePath = PublicEntity.HTTP_SERVICE_RES_VIDEO_URL;
            //本地资源目录
            saveFilePath = PublicEntity.APP_PATH + PublicEntity.SAVE_URL;
            //获取当前资源的进度值
            allprogress = new Dictionary<string, float>();
       


    }

     
        //初始化
    void InitData()
    {
        // Resets the counters and hides the panel without touching allprogress or the queue.
        downPanel.SetActive(false);
        //总下载资源的数量
        sum = 0;
        _index = 0;
        totalLength=0;
        txt.text = "加载中...";
    }

    #region "获取文件信息并写入更新文件"
    /// <summary>
    /// 目前启用
    /// 进一步扩展接收到服务器返回数据分别进行AB资源包的更新
    /// 该方法有版本变更才掉，一般场景资源将会构成独立的AB资源包
    /// 每个资源包将会进行基本的比对工作
    /// </summary>
    /// <param name="_resDataList"></param>
    ///  _DownFlag  0：其他界面下载    1:链接页面下载
    public void DownRes(List<FileEntity> _resDataList,int _DownFlag)
    {

        DownFlag = _DownFlag;
        resDataList = _resDataList;
        //要下载的总的资源个数
        sum = resDataList.Count;
        //遍历资源，缓存到下载队列中，并记录每个文件的下载进度
        if (resDataList != null && resDataList.Count > 0)
        {
            foreach (FileEntity fileEntity in resDataList)
            {
                // Progress is keyed by AB_NAME, so two entries with the same name share one
                // progress value while the queue still holds both.
                allprogress[fileEntity.AB_NAME] = 0f;
                DownQue.Enqueue(fileEntity);
            }
        }


        //开始进行对所有资源包进行比对
        if (DownQue != null && DownQue.Count > 0)
        {
            // The coroutine is started by name. Nothing starts when the list is empty.
            StartCoroutine("DownLoadRes");
        }
    }
    #endregion
    //下载资源
    IEnumerator DownLoadRes()
    {
        //下载的文件个数
        _index = 1;

        //每个文件所占的进度
        float avgprogress = 1.0f / sum;

        //显示更新进度面板
        downPanel.SetActive(true);
        string msg = "";
        //判断当前下载队列中是不是还有资源包可以下载
        while (DownQue.Count > 0)
        {
            //取出当前的文件
            FileEntity fileEntity = DownQue.Dequeue();

            //资源文件名称
            txt.text = "正在下载第" + (_index) + "个更新文件，共" + sum + "个";
            string fileName = fileEntity.AB_NAME;
            string SerFilePath = serverFilePath + fileName;

            string ext = Path.GetExtension(fileName);
            txt.text = "正在下载" + _index + "/" + sum + ",进度:";
           
            // Files whose extension is exactly ".mp4" (a case-sensitive comparison) come from the
            // separate video directory.
            if (".mp4" == ext)
            {
                SerFilePath = serverVideoFilePath + fileName;
            }

            totalLength=AssetDataManager.GetInstance.GetLength(SerFilePath);
            // A size of 0 or less means the file is skipped with only a log line. It still
            // advances _index, so the counter stays in step with sum.
            if (totalLength <= 0)
            {
                Debug.Log("服务器资源:"+fileName+";不存在！");
            }
            else
            {


                //开始下载    // 服务器文件路径   //流文件保存路径  //下载版本号文件
                AssetDataManager.GetInstance.UpdateResVersion2(SerFilePath, saveFilePath, fileName, totalLength);

                //匀速更新进度
                while (allprogress[fileEntity.AB_NAME] != 0 && allprogress[fileEntity.AB_NAME] < 1.0f)
                {

                    // Overall progress is the share of the finished files plus this file's
                    // fraction of one share. With sum 4, _index 3 and this file at 0.5: 0.25 × 2 +
                    // 0.5 / 4 = 0.625, shown as 62.5%.
                    msg = (Math.Round((avgprogress * (_index - 1) + allprogress[fileEntity.AB_NAME] / sum),4)*100) + "%";
                    sliderNum.text = msg;
                    downSlider.value = avgprogress * (_index - 1) + allprogress[fileEntity.AB_NAME] / sum;
                    // Waits one frame per poll. The loop ends once the entry reaches 1, or at once
                    // if it is still 0, and the next file is then taken.
                    yield return null;
                }
            }
            _index = _index + 1;


        }
        txt.text = "更新完成，正在打开课程列表，请稍等...";
        sliderNum.text="";
        //资源下载完成，则打开课程列表

        if (DownFlag == 0)
        {
           
            // The next screen opens after stoptime (0.8 seconds) so the completion text is seen
            // first. Invoke finds the method by name.
            Invoke("LoadCourse", stoptime);
        }
        else
        {
            Invoke("LoadLink", stoptime);
           
        }


    }

    
  
    public void LoadCourse()
    {

        ClassTypeManager.ClassInstance.ShowClassList();

      
           downSlider.value = 0;

        downPanel.SetActive(false);
       
    }
    //打开链接页面
    public void LoadLink()
    {
        downSlider.value = 0;

        downPanel.SetActive(false);
        // The link-loading coroutine belongs to CourseManager but is started on this object, so
        // disabling or destroying this object stops it.
        string urlOpenLink = CourseManager.Instance.filePath;
        CourseManager.Instance.loadProgress.SetActive(true);
        StartCoroutine(CourseManager.Instance.LoadClassFileAsync(urlOpenLink));

    }

   // 资源集合队列
    Queue<FileEntity> DownQue = new Queue<FileEntity>();
}
