/*
 * Keeps a singleton that holds static navigation choices, shows a loading object when a scene is
 * requested and handles the back key with a double-press exit. Awake publishes the instance and
 * Update polls Escape every frame. Two static helpers add and remove tagged waiting overlays under
 * the Canvas.
 */
using UnityEngine;
public class BaseController : MonoBehaviour {

    /// <summary>
    /// Set in Awake, so Instance returns the last object to wake and stays null before any Awake
    /// runs.
    /// </summary>
    private static BaseController instance;
    public static BaseController Instance
    {
        get
        {
            return instance;
        }
    }
    /// <summary>
    /// 主要用来记录当前场景跳转类型A B B0
    /// </summary>
    public static string clickTypeIndex = "A";//记录学习类型
    public static string clickClassIndex = "0";//记录课文
    public static string clickHjIndex = "0";//记录环境
    public static string MacAddress;

    public static string sceneName;
    public GameObject loading;
    public GameObject initObj;

    private void Awake()
    {
        instance = this;
    }

    #region 加载场景-StartGame

    /// <summary>
    /// 加载场景
    /// </summary>
    /// <param name="_sceneName"></param>
    public void EnterMainScene(string _sceneName)
    {
        // This only records the name in a static field and shows the loading object; no scene is
        // loaded inside this method.
        sceneName = _sceneName;
        loading.SetActive(true);
    }

    #endregion

    private void Start()
    {
        if (initObj != null)
        {
            initObj.SetActive(true);
        }
    }

    private bool IsTiming = false;
    private float CountDown = 0;
    private void Update()
    {
        ExitDetection();
    }

    /// <summary>
    /// 退出检测
    /// </summary>
    private void ExitDetection()
    {
        //退出处理
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // A CountDown of zero means no press is pending. The first Escape stores the time and
            // shows a toast, and a second Escape while the window is open quits.
            if (CountDown == 0)
            {
                CountDown = Time.time;
                IsTiming = true;
                PublicUtils.ShowAndroidToastMessage("再点击下退出程序");
            }
            else
            {
                Application.Quit();
            }
        }
        if (IsTiming)
        {
            // After more than two seconds without a second press the window closes, so the next
            // Escape counts as a first press again.
            if ((Time.time - CountDown) > 2)
            {
                CountDown = 0;
                IsTiming = false;
            }
        }
    }

    /// <summary>
    /// 等待
    /// </summary>
    public static void LoadingWaiting()
    {
        GameObject waitObj = Resources.Load<GameObject>("Tips/Waiting");
        // This needs an object named Canvas in the scene and the Waiting prefab under
        // Resources/Tips.
        GameObject childObj = GameObject.Instantiate(waitObj, GameObject.Find("Canvas").transform);
        // The tag lets DestroyWaiting find every overlay, so repeated calls stack overlays and one
        // destroy call removes them all.
        childObj.tag = "Waiting";
        childObj.transform.SetAsLastSibling();
    }

    /// <summary>
    /// 销毁弹窗
    /// </summary>
    public static void DestroyWaiting()
    {
        var allTipsWaiting = GameObject.FindGameObjectsWithTag("Waiting");
        if (allTipsWaiting != null)
        {
            foreach (var item in allTipsWaiting)
            {
                Destroy(item.gameObject, 0.1f);
            }
        }
    }

}
