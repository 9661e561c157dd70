/*
 * Runs the account panel. It shows who is logged in and the open state of six course entries, and
 * it turns an activation code into a request. Awake caches the labels, the code box and two
 * agreement pages by child index, and routes every button through OnBtnsClick. Start fills the
 * labels once from the static ExpiredUtils values. AcitveSuccess writes new dates and states back
 * into ExpiredUtils, refreshes the affected labels and closes the panel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PersonController : MonoBehaviour
{

    private Text Title;  //帐号显示

    private Text TipsLink; //联系人信息

    private Text qd1_IsOpen;  //启蒙1 是否开通

    private Text qd2_IsOpen; //启蒙2 是否开通

    private Text ylc1_IsOpen; //语乐创1 是否开通

    private Text ylc2_IsOpen; //语乐创2 是否开通

    private Text ylc3_IsOpen;  //语乐创3 是否开通

    private Text ylc4_IsOpen;  //语乐创4 是否开通

    private InputField inputMa;  //输入激活码的InputField

    private GameObject zcObj, xyObj;

    /// <summary>
    /// Assigned in each Awake, so Instance points at the most recently woken panel.
    /// </summary>
    private static PersonController instance;

    public static PersonController Instance { get { return instance; } }

    private void Awake()
    {
        instance = this;
        // Including inactive buttons means the agreement pages' close buttons are hooked even
        // while those pages are hidden.
        Button[] btns = this.transform.GetComponentsInChildren<Button>(true);
        foreach (Button btn in btns)
        {
            EventTriggerListener.Get(btn.gameObject).onClick = OnBtnsClick;
        }

        Title = this.transform.GetChild(0).GetChild(0).GetComponent<Text>();
        TipsLink = this.transform.GetChild(0).GetChild(3).GetComponent<Text>();
        // The six status labels are children 6 to 11 of the inner container, and the code box sits
        // under its child 13. Reordering the prefab breaks these lookups.
        qd1_IsOpen = this.transform.GetChild(0).GetChild(1).GetChild(6).GetComponent<Text>();
        qd2_IsOpen = this.transform.GetChild(0).GetChild(1).GetChild(7).GetComponent<Text>();
        ylc1_IsOpen = this.transform.GetChild(0).GetChild(1).GetChild(8).GetComponent<Text>();
        ylc2_IsOpen = this.transform.GetChild(0).GetChild(1).GetChild(9).GetComponent<Text>();
        ylc3_IsOpen = this.transform.GetChild(0).GetChild(1).GetChild(10).GetComponent<Text>();
        ylc4_IsOpen = this.transform.GetChild(0).GetChild(1).GetChild(11).GetComponent<Text>();
        inputMa = this.transform.GetChild(0).GetChild(1).GetChild(13).GetChild(0).GetComponent<InputField>();
        // Children 1 and 2 of the panel root are the two agreement pages.
        xyObj = this.transform.GetChild(1).gameObject;
        zcObj = this.transform.GetChild(2).gameObject;

    }

    private void Start()
    {
        string account = ExpiredUtils.LINKTEL;
        // Login method "1" shows the stored student name instead of the phone number.
        if (ExpiredUtils.LoginMethod == "1")
        {
            account = ExpiredUtils.STUNAME;
        }

        // Start runs only once per component, so reopening the panel does not reread ExpiredUtils.
        // After that, only AcitveSuccess refreshes the labels.
        Title.text = account;
        TipsLink.text = "获取激活码请找当地服务商或致电：" + ExpiredUtils.linkMsg;
        ShowOpenInfo(qd1_IsOpen, ExpiredUtils.isOpenQd1);
        ShowOpenInfo(qd2_IsOpen, ExpiredUtils.isOpenQd2);
        ShowOpenInfo(ylc1_IsOpen, ExpiredUtils.isOpenYlc1);
        ShowOpenInfo(ylc2_IsOpen, ExpiredUtils.isOpenYlc2);
        ShowOpenInfo(ylc3_IsOpen, ExpiredUtils.isOpenYlc3);
        ShowOpenInfo(ylc4_IsOpen, ExpiredUtils.isOpenYlc4);
    }

    /// <summary>
    /// 显示开通相关信息
    /// </summary>
    /// <param name="isOpen"></param>
    /// <param name="OpenState"></param>
    private void ShowOpenInfo(Text isOpen, int OpenState)
    {
        //0 未开通  1 已开通   2 已到期
        if (OpenState == 0)
        {
            // A state other than 0, 1 or 2 matches no branch and leaves the label as it was.
            // States 0 and 2 share the red color.
            isOpen.text = "(未激活)";
            isOpen.color = Color.red;
        }
        else if (OpenState == 1)
        {
            isOpen.text = "(已开通)";
            isOpen.color = Color.blue;
        }
        else if (OpenState == 2)
        {
            isOpen.text = "(已到期)";
            isOpen.color = Color.red;
        }
    }

    void OnBtnsClick(GameObject gameObj)
    {
        switch (gameObj.name)
        {
            case "BtnPersonReturn":
                // Clearing the code on return keeps a half-typed code from showing the next time
                // the panel opens.
                inputMa.text = "";
                this.gameObject.SetActive(false);
                break;
            case "Btn_xy":
                xyObj.SetActive(true);
                break;
            case "Btn_XY_Close":
                xyObj.SetActive(false);
                break;
            case "Btn_zc":
                zcObj.SetActive(true);
                break;
            case "Btn_ZC_Close":
                zcObj.SetActive(false);
                break;
            case "BtnActive":
                ActiveAccount();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// 激活账号
    /// </summary>
    private void ActiveAccount()
    {
        // An empty code only shows a toast; nothing is sent.
        if (String.IsNullOrEmpty(inputMa.text))
        {
            PublicUtils.ShowAndroidToastMessage("请输入激活码！");
            return;
        }
        String uri = PublicEntity.HTTP_SERVICE_URL + "mobileUsers/activeAccount.do";
        BaseController.LoadingWaiting();
        WWWForm wwwform = new WWWForm();
        // Sends the logged-in phone, the typed code and the login method. The typed code is also
        // the request key, and this panel is the request's object.
        wwwform.AddField("LINKTEL", ExpiredUtils.LINKTEL);
        wwwform.AddField("CODE", inputMa.text);
        wwwform.AddField("LoginMethod", ExpiredUtils.LoginMethod);
        StartCoroutine(HttpManager.SendHttpRequest(uri, wwwform, inputMa.text, this.gameObject));
    }

    public void AcitveSuccess(string OpenFlag, string Time_Start, string Time_End)
    {
        // Flags A to F each update one course's dates and state, in label order qd1, qd2, then
        // ylc1 to ylc4. G writes the shared start and end time and gives all six courses the state
        // computed from that one end time.
        switch (OpenFlag)
        {
            case "A":
                ExpiredUtils.STARTTIME_QD1 = Time_Start;
                ExpiredUtils.ENDTIME_QD1 = Time_End;
                // The state comes only from the end time, through ExpiredUtils.isOpen. The start
                // time is just stored.
                ExpiredUtils.isOpenQd1 = ExpiredUtils.isOpen(Time_End);
                ShowOpenInfo(qd1_IsOpen, ExpiredUtils.isOpenQd1);
                break;
            case "B":
                ExpiredUtils.STARTTIME_QD2 = Time_Start;
                ExpiredUtils.ENDTIME_QD2 = Time_End;
                ExpiredUtils.isOpenQd2 = ExpiredUtils.isOpen(Time_End);
                ShowOpenInfo(qd2_IsOpen, ExpiredUtils.isOpenQd2);
                break;
            case "C":
                ExpiredUtils.STARTTIME_YLC1 = Time_Start;
                ExpiredUtils.ENDTIME_YLC1 = Time_End;
                ExpiredUtils.isOpenYlc1 = ExpiredUtils.isOpen(Time_End);
                ShowOpenInfo(ylc1_IsOpen, ExpiredUtils.isOpenYlc1);
                break;
            case "D":
                ExpiredUtils.STARTTIME_YLC2 = Time_Start;
                ExpiredUtils.ENDTIME_YLC2 = Time_End;
                ExpiredUtils.isOpenYlc2 = ExpiredUtils.isOpen(Time_End);
                ShowOpenInfo(ylc2_IsOpen, ExpiredUtils.isOpenYlc2);
                break;
            case "E":
                ExpiredUtils.STARTTIME_YLC3 = Time_Start;
                ExpiredUtils.ENDTIME_YLC3 = Time_End;
                ExpiredUtils.isOpenYlc3 = ExpiredUtils.isOpen(Time_End);
                ShowOpenInfo(ylc3_IsOpen, ExpiredUtils.isOpenYlc3);
                break;
            case "F":
                ExpiredUtils.STARTTIME_YLC4 = Time_Start;
                ExpiredUtils.ENDTIME_YLC4 = Time_End;
                ExpiredUtils.isOpenYlc4 = ExpiredUtils.isOpen(Time_End);
                ShowOpenInfo(ylc4_IsOpen, ExpiredUtils.isOpenYlc4);
                break;
            case "G":
                ExpiredUtils.STARTTIME = Time_Start;
                ExpiredUtils.ENDTIME = Time_End;
                ExpiredUtils.isOpenQd1 = ExpiredUtils.isOpen(Time_End);
                ExpiredUtils.isOpenQd2 = ExpiredUtils.isOpen(Time_End);
                ExpiredUtils.isOpenYlc1 = ExpiredUtils.isOpen(Time_End);
                ExpiredUtils.isOpenYlc2 = ExpiredUtils.isOpen(Time_End);
                ExpiredUtils.isOpenYlc3 = ExpiredUtils.isOpen(Time_End);
                ExpiredUtils.isOpenYlc4 = ExpiredUtils.isOpen(Time_End);
                ShowOpenInfo(qd1_IsOpen, ExpiredUtils.isOpenQd1);
                ShowOpenInfo(qd2_IsOpen, ExpiredUtils.isOpenQd2);
                ShowOpenInfo(ylc1_IsOpen, ExpiredUtils.isOpenYlc1);
                ShowOpenInfo(ylc2_IsOpen, ExpiredUtils.isOpenYlc2);
                ShowOpenInfo(ylc3_IsOpen, ExpiredUtils.isOpenYlc3);
                ShowOpenInfo(ylc4_IsOpen, ExpiredUtils.isOpenYlc4);
                break;
        }
        // This runs for every flag, including unknown ones, so an unrecognized flag still clears
        // the code and closes the panel.
        inputMa.text = "";
        this.gameObject.SetActive(false);
    }
}
