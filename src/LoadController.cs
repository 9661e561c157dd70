/*
 * Runs the startup version check. With a network it asks UpdateVersionManager whether a newer
 * version exists and, if so, offers a download, shows its progress and hands the saved file to an
 * Android install call. With no network, or when no update is needed, it loads the Login scene.
 */
using Assets.Scripts.Manager;
using Assets.Script.Utils;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;

public class LoadController : BaseController
{
    public float progress = 0.0f;
    public Slider downSlider;
    public GameObject downPanel;
    public Text txt;
    public bool isResDown;
    private string versionContent;
    private string serverFilePath;
    private string saveFilePath;
    private string fileName;
    public Text version;

   private static LoadController instance;

    public static LoadController LoadInstance
    {
        get
        {
            return instance;
        }
    }

    void Awake()
    {
        instance = this;
        isResDown = false;
        // Keeps the screen on during the check and download.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        javaClass = new AndroidJavaObject("com.ixverel.LittleBells.MainActivity");
    }

    void Start()
    {
        version.text = "Version:" +Application.version;
        downPanel.SetActive(false);

        if (PublicUtils.IsNetAvailable)
        {

            saveFilePath = PublicEntity.APP_PATH + PublicEntity.SAVE_VERSION_URL;
            fileName = PublicEntity.DOWN_FILE_NAME;

            serverFilePath = PublicEntity.HTTP_SERVICE_VERSION_URL;
            UpdateVersionManager.Instance.CheckVersion(needUpdate =>
            {
                if (needUpdate)
                {

                    txt.text = "版本不一致，准备下载更新!";
                    PublicUtils.ShowTipsSys("已有新版本，是否下载新版本？", 2);
                    // OK in the dialog starts the download; closing it quits the application.
                    PublicUtils.tipsOk = new PublicUtils.TipsDele(DownNewVersion);                    
                    PublicUtils.tipsClose = new PublicUtils.TipsDele(EnterLogin);

                }
                else
                {
                    this.LoadLogin();
                }
            });
        }
        else {         
            LoadLogin();
        }
    }
    void Update()
    {
        // isResDown and progress are public; this loop only reads progress and clears both.
        // Example: progress 0.5 shows 50%. Reaching 1 resets both, so InstallApk is scheduled
        // once, one second later.
        if (isResDown)
        {
            downSlider.value = progress;
            txt.text = "正在下载新版本" + Math.Round(progress, 2) * 100 + "%...";
            if (progress >= 1f)
            {
                txt.text = "下载完，正在解压资源,请稍等...";
                isResDown = false;
                progress = 0f;
                Invoke("InstallApk", 1f);
            }
        }
    }
    /// <summary>
    /// 下载大的资源包
    /// </summary>
    private void DownNewVersion()
    {

        // A length of 0 or less means there is nothing to fetch; the method returns with the
        // dialog handlers still registered.
        long length = AssetDataManager.GetInstance.GetLength(serverFilePath);
        if (length <= 0)
        {
            PublicUtils.ShowAndroidToastMessage("下载版本不存在！");
            return;
        }
        downPanel.SetActive(true);
        txt.text = "正在下载新版本...";
        AssetDataManager.GetInstance.UpdateBigVersion(serverFilePath, saveFilePath, fileName, length);
        // Removing with a new delegate instance works because delegates compare equal by target
        // and method, so this unhooks the handlers set in Start.
        PublicUtils.tipsOk -= new PublicUtils.TipsDele(DownNewVersion);
        PublicUtils.tipsClose -= new PublicUtils.TipsDele(EnterLogin);
    }

    private void EnterLogin() {
        Application.Quit();
    }

    public void LoadLogin()
    {
        SceneManager.LoadScene("Login");
    }

   
    AndroidJavaObject javaClass;
    public void InstallApk()
    {
        // Colons are removed from the save path before it goes to the Java side together with the
        // file name.
        string fileStr = saveFilePath.Replace(":", "");
        javaClass.Call("installApk", fileStr, fileName);
    }
    public void showMessage(string msg)
    {
     }
}
