/*
 * Runs the login screen. It shows or hides the phone login, registration, policy and agreement
 * panels, restores a stored account at startup, and sends phone login, registration, verification
 * code and token requests. Every request is a WWWForm posted by the HttpManager.SendHttpRequest
 * coroutine started on this object, together with a key string and an optional object. Native
 * authorization starts through the Android activity captured in Awake. It comes back as a string
 * to the public LoginCallBack, whose success path requests an access token. The other public token
 * methods post the follow-up token requests.
 */
using System;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LoginController : BaseController
{
    /// <summary>
    /// Set in Awake, so GetInstance returns the most recently woken instance.
    /// </summary>
    private static LoginController LoginInstance;

    /// <summary>
    /// RegAccount requires the typed verification code to equal this exactly. Empty input is
    /// rejected before that comparison.
    /// </summary>
    public static string rememberCode = "";

    public static LoginController GetInstance
    {
        get { return LoginInstance; }
    }

    public InputField inputAccount;
    public InputField inputRegAccount;
    public InputField inputCode;
    public GameObject GetCode;

    private AudioSource audioSource;

    private Transform loginBg;
    private Transform regBg;

    /// <summary>
    /// Seconds left before the code button comes back. ChangeTime counts it down each frame.
    /// </summary>
    private float countDown;
    public Text showTime;

    public List<Sprite> CodeSprite; //验证码：【0】-->不能点击；【1】-->可点击获取验证码

    private GameObject policyObj,xyObj,zcObj;
    public Text policyContent;

    private void Awake()
    {
        LoginInstance = this;
        // The activity is captured first because SendWxLogin calls through it.
        InitAndroid();
        // Panels are found by child index under the first child: 3 is login, 4 is registration, 5
        // is the policy prompt, and 6 and 7 are the two agreement pages. Reordering the prefab
        // breaks these lookups.
        loginBg = this.transform.GetChild(0).GetChild(3);
        regBg = this.transform.GetChild(0).GetChild(4);
        policyObj = this.transform.GetChild(0).GetChild(5).gameObject;
        xyObj = this.transform.GetChild(0).GetChild(6).gameObject;
        zcObj = this.transform.GetChild(0).GetChild(7).gameObject;
        loginBg.gameObject.SetActive(false);
        regBg.gameObject.SetActive(false);
        // Passing true includes buttons on panels that start hidden, so those buttons get the
        // handler too.
        Button[] btns = this.transform.GetComponentsInChildren<Button>(true);
        foreach (Button btn in btns)
        {
            // Every button reports to OnBtnsClick, which dispatches on the GameObject's name.
            EventTriggerListener.Get(btn.gameObject).onClick = OnBtnsClick;
        }
        audioSource = GetComponent<AudioSource>();
        policyContent.text = "　　亲爱的用户，感谢你的信任并使用！请你务必审慎阅读，充分理解<color=blue>《用户使用协议》</color>和<color=blue>《隐私政策》</color>各条款。我们为了更好的向你提供服务，需要收集你的个人信息如：电话号码、并获取你的位置权限及通讯录等。并对个人存储设备信息本地化保存处理和部分信息上传服务器，以便更好的为你服务！";
    }


    private void Start()
    {
        try
        {
            OnPlayMusic();
            inputRegAccount.onEndEdit.AddListener((string str) => { OnEditEnd(); });
            // The stored account file holds encrypted comma-separated text. An empty read skips
            // auto-login and leaves both panels hidden.
            String readPath = PublicEntity.APP_PATH + '/' + PublicEntity.USER_LOGIN_INFO;
            String userNoEenc = PublicUtils.ReadFileStr(readPath);
            if (userNoEenc != "")
            {
                String result_De = EnDecryption.ConductDecrypt(userNoEenc);
                string[] usersParam = result_De.Split(',');
                String tel = usersParam[0];
                // Field 17 selects the method. "0" logs in by phone and fills the account box.
                // Anything else logs in through the second endpoint, with the stored value as
                // LINKTEL.
                String loginMethod = usersParam[17];
                loginBg.gameObject.SetActive(true);
                if (loginMethod == "0")
                {
                    LoginEnterSys(tel, 0);
                    inputAccount.text = tel;
                }
                else
                {
                    inputAccount.text = "";
                    LoginEnterSys(tel, 1);
                }
            }
        }
        catch (Exception ex)
        {
            // Any failure here, such as too few fields, is only logged, and the user stays on the
            // login screen.
            Debug.LogError("初始化登陆..." + ex.Message);
        }
    }

    private AndroidJavaObject _androidObj = null;

    /// <summary>
    /// 初始化安卓类
    /// </summary>
    private void InitAndroid()
    {
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        _androidObj = jc.GetStatic<AndroidJavaObject>("currentActivity");
    }

    void OnBtnsClick(GameObject gameObj)
    {
        // Names not listed fall to default and do nothing. Several names open the same page, for
        // example UserXy and BtnXy.
        switch (gameObj.name)
        {
            case "BtnWxLogin":
                GetAccessTokenInfo();
                break;
            case "BtnPhoneLogin":
                loginBg.gameObject.SetActive(true);
                break;
            case "BtnLogin":
                LoginEnterSys(inputAccount.text,0);
                break;
            case "BtnLoginClose":
                loginBg.gameObject.SetActive(false);
                break;
            case "BtnSelectReg":
                loginBg.gameObject.SetActive(false);
                regBg.gameObject.SetActive(true);
                break;
            case "BtnRegClose":
                regBg.gameObject.SetActive(false);
                break;
            case "BtnReg":
                RegAccount();
                break;
            case "UserXy":
                xyObj.SetActive(true);
                break;
            case "UserZc":
                zcObj.SetActive(true);
                break;
            case "Btn_ty":
                OnUserTy();
                break;
            case "Btn_bty":
                OnUserBty();
                break;
            case "BtnXy":
                xyObj.SetActive(true);
                break;
            case "Btn_XY_Close":
                xyObj.SetActive(false);
                break;
            case "BtnZc":
                zcObj.SetActive(true);
                break;
            case "Btn_ZC_Close":
                zcObj.SetActive(false);
                break;
            case "BtnGetCode":
                SendCodeAgain();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// 登录界面用户同意协议&隐私政策
    /// </summary>
    public void OnUserTy()
    {
        // Records agreement by writing "1" to the policy file in the app data folder, then hides
        // the prompt.
        PublicUtils.WriteFileInfo(PublicEntity.APP_PATH, PublicEntity.IS_ZC_FILE, "1");
        policyObj.SetActive(false);
    }

    /// <summary>
    /// 登录界面用户不同意协议&隐私政策
    /// </summary>
    public void OnUserBty()
    {
        // Declining the policy closes the app. In the editor, Application.Quit has no effect.
        Application.Quit();
    }

    /// <summary>
    /// 电话和微信登录
    /// </summary>
    /// <param name="_inputAccount"></param>
    /// <param name="loginMethod"></param>
    private void LoginEnterSys(String _inputAccount,int loginMethod)
    {
        // An empty account only shows a toast and sends nothing.
        if (String.IsNullOrEmpty(_inputAccount))
        {
            PublicUtils.ShowAndroidToastMessage("请输入手机号!");
        }
        else
        {
            String uri = PublicEntity.HTTP_SERVICE_URL + "mobileUsers/login.do";
            // Method 1 posts to the open-id login endpoint instead. The form fields stay the same.
            if (loginMethod == 1)
            {
                uri = PublicEntity.HTTP_SERVICE_URL + "wxpay/wxOpenIdLogin.do";
            }
            String _linkTel = _inputAccount;
            String _flag = PublicEntity.LOGIN_FLAG;
            LoadingWaiting();
            WWWForm wwwform = new WWWForm();
            wwwform.AddField("LINKTEL", _linkTel);
            wwwform.AddField("LOGIN_FLAG", _flag);
            // The phone number is passed as the request key, and no object is passed.
            StartCoroutine(HttpManager.SendHttpRequest(uri, wwwform, _linkTel, null));
        }
    }


    /// <summary>
    /// 免登陆启动
    /// </summary>
    /// <param name="_inputAccount"></param>
    /// <param name="userInfo"></param>
    private void LoginFreeSys(String _inputAccount, string[] userInfo)
    {
        try
        {
            // userInfo is the decrypted offline record: phone, machine code, use count, start time
            // and end time.
            if (userInfo != null)
            {
                String _linkTel = userInfo[0];
                String _mac = userInfo[1];
                int _count = int.Parse(userInfo[2]);
                String _starttime = userInfo[3];
                String _endtime = userInfo[4];

                // With the limit at 30, a record showing 29 uses still passes and is rewritten as
                // 30. After that, offline login is refused.
                if (_count >= PublicEntity.LIMIT_LOGIN_COUNT)
                {
                    PublicUtils.ShowTipsSys("免登录次数已经用完，请连网重新登录！", 1);
                    return;
                }

                // Both the phone and this device's MacAddress must match the record before the
                // count is raised and the Main scene opens.
                if (_inputAccount == _linkTel && _mac == MacAddress)
                {
                    // The record is rewritten in the same five-field order it is read in, so the
                    // next read sees the new count.
                    string content = _linkTel + "," + _mac + "," + (_count + 1) + "," + _starttime + "," + _endtime;
                    string encContent = EnDecryption.ConductEncryption(content);
                    PublicUtils.WriteFileInfo(PublicEntity.APP_PATH, PublicEntity.USER_LOGIN_INFO, encContent);

                    EnterMainScene("Main");
                }
                else
                {
                    PublicUtils.ShowTipsSys("账号与机器码不匹配！", 1);
                }
            }
            else
            {
                PublicUtils.ShowTipsSys("请检查本地网络,再尝试登录!", 1);
            }
        }
        catch (Exception ex)
        {
            // A count that fails int.Parse also lands here and shows the network message.
            PublicUtils.ShowTipsSys("请检查本地网络,再尝试登录!", 1);

            Debug.LogException(ex);
        }
    }


    private void OnPlayMusic()
    {
        audioSource.Play();
    }

    /// <summary>
    /// 注册账号时，检查手机号输入完毕后
    /// </summary>
    private void OnEditEnd()
    {
        string _tel = inputRegAccount.text;
        if (string.IsNullOrEmpty(_tel))
        {
            PublicUtils.ShowAndroidToastMessage("请输入手机号!");
        }
        else if (_tel.Length != 11)
        {
            PublicUtils.ShowAndroidToastMessage("请输入正确的手机号!");
        }
        else
        {
            LoadingWaiting();
            WWWForm wwwform = new WWWForm();
            wwwform.AddField("ACCOUNT", _tel);
            string uri = PublicEntity.HTTP_SERVICE_URL + "mobileUsers/hasAccount.do";
            // Unlike the other requests here, this one passes the GetCode button as the request's
            // object.
            StartCoroutine(HttpManager.SendHttpRequest(uri, wwwform, "", GetCode));
        }
    }


    #region 获取验证码并验证时间
    /// <summary>
    /// 重新发送验证码
    /// </summary>
    private void SendCodeAgain()
    {
        if (string.IsNullOrEmpty(inputRegAccount.text))
        {
            PublicUtils.ShowAndroidToastMessage("请输入手机号！");
            return;
        }
        else
        {
            if (inputRegAccount.text.Length != 11)
            {
                PublicUtils.ShowAndroidToastMessage("请输入正确的手机号!");
                return;
            }
        }
        // These checks are the same as in OnEditEnd. The countdown starts before the request is
        // sent, so the button stays locked for 60 seconds whatever the reply.
        countDown = 60f;
        StartCoroutine(ChangeTime());
        // Hiding the code button keeps another press from starting a second countdown while this
        // one runs.
        GetCode.SetActive(false);
        showTime.gameObject.SetActive(true);
        SendCode();
    }

    /// <summary>
    ///  发送验证码时间倒计时
    /// </summary>
    /// <returns></returns>
    private IEnumerator ChangeTime()
    {
        while (true)
        {
            // Each pass subtracts one frame's time. WaitForSeconds(0) resumes on a later frame, so
            // the label updates about once per frame.
            countDown -= Time.deltaTime;
            // Format "0" rounds to whole seconds: 59.6 shows as "60S" and 59.4 as "59S".
            showTime.text = countDown.ToString("0") + "S";
            if (countDown <= 0)
            {
                showTime.gameObject.SetActive(false);
                GetCode.SetActive(true);
                // CodeSprite needs at least two entries; index 1 is the pressable look.
                GetCode.GetComponent<Image>().sprite = CodeSprite[1];//可点击                
                break;
            }
            yield return new WaitForSeconds(0);
        }
    }

    /// <summary>
    /// 发送验证码
    /// </summary>
    private void SendCode()
    {
        // Shows the loading indicator, then posts the phone number to the send-code endpoint.
        LoadingWaiting();
        QueryCode();
    }

    /// <summary>
    /// 获取验证码
    /// </summary>
    private void QueryCode()
    {
        string _tel = inputRegAccount.text;
        string uri = PublicEntity.HTTP_SERVICE_URL + "mobileUsers/sendCode.do";
        WWWForm wwwform = new WWWForm();
        wwwform.AddField("ACCOUNT", _tel);
        StartCoroutine(HttpManager.SendHttpRequest(uri, wwwform, "", null));
    }
    #endregion

    #region 注册账号

    /// <summary>
    /// 注册账号
    /// </summary>
    private void RegAccount()
    {
        // The checks run in this order: phone present, phone length 11, code present, code equal
        // to rememberCode. The first failure shows a toast and stops.
        if (string.IsNullOrEmpty(inputRegAccount.text))
        {
            PublicUtils.ShowAndroidToastMessage("请输入手机号！");
            return;
        }
        else
        {
            if (inputRegAccount.text.Length != 11)
            {
                PublicUtils.ShowAndroidToastMessage("请输入正确的手机号!");
                return;
            }
        }

        if (string.IsNullOrEmpty(inputCode.text))
        {
            PublicUtils.ShowAndroidToastMessage("请输入验证码!");
            return;
        }
        else
        {
            if (inputCode.text != rememberCode)
            {
                PublicUtils.ShowAndroidToastMessage("输入的验证码不正确!");
                return;
            }
        }
        LoadingWaiting();
        RegEnter();
    }

    private void RegEnter()
    {
        string _tel = inputRegAccount.text;
        // Sends the same phone and code that passed the checks above, keyed by the phone.
        string uri = PublicEntity.HTTP_SERVICE_URL + "mobileUsers/regUser.do";
        string _flag = PublicEntity.LOGIN_FLAG;
        WWWForm wwwform = new WWWForm();
        wwwform.AddField("LINKTEL", _tel);
        wwwform.AddField("CODE", inputCode.text);
        wwwform.AddField("LOGIN_FLAG", _flag);
        StartCoroutine(HttpManager.SendHttpRequest(uri, wwwform, _tel, null));
    }
    #endregion

    /// <summary>
    /// 发送微信登录
    /// </summary>
    public void SendWxLogin()
    {
        try
        {
            // Passes "Login_Panel" and "LoginCallBack" to the activity's openWechatLogin method.
            // Call failures are only logged.
            _androidObj.Call("openWechatLogin", "Login_Panel", "LoginCallBack");
        }
        catch (Exception ex)
        {
            Debug.Log("微信授权异常：" + ex.Message);
        }
    }


    /// <summary>
    /// 微信授权返回
    /// </summary>
    /// <param name="msg"></param>
    public void LoginCallBack(String msg)
    {
        // Expects the form "status;payload". A null or empty message, or one without a semicolon,
        // fails at once.
        if (msg != null && msg != "" && msg.Contains(";"))
        {
            string[] retMsg = msg.Split(';');
            // Exactly two parts are required, so a payload that itself contains a semicolon counts
            // as a failure.
            if (retMsg != null && retMsg.Length == 2)
            {
                switch (retMsg[0])
                {
                    // Statuses -1 and -2 show the payload text as the toast. Any status other than
                    // -1, -2 or 0 shows a generic failure.
                    case "-1":
                        PublicUtils.ShowAndroidToastMessage(retMsg[1]);
                        break;
                    case "-2":
                        PublicUtils.ShowAndroidToastMessage(retMsg[1]);
                        break;
                    case "0":
                        PublicUtils.ShowAndroidToastMessage("授权成功");
                        LoadingWaiting();
                        String uri = PublicEntity.HTTP_SERVICE_URL + "wxpay/getAccessToken.do";
                        string _flag = PublicEntity.LOGIN_FLAG;
                        WWWForm wwwform = new WWWForm();
                        // For "0;abc" the code sent is "abc", while the whole message becomes the
                        // request key.
                        wwwform.AddField("code", retMsg[1]);
                        wwwform.AddField("LOGIN_FLAG", _flag);
                        StartCoroutine(HttpManager.SendHttpRequest(uri, wwwform, msg, null));
                        break;
                    default:
                        PublicUtils.ShowAndroidToastMessage("授权失败");
                        break;
                }
            }
            else
            {
                PublicUtils.ShowAndroidToastMessage("微信授权失败");
            }
        }
        else
        {
            PublicUtils.ShowAndroidToastMessage("微信授权失败");
        }
    }
    /// <summary>
    /// 打印
    /// </summary>
    /// <param name="msg"></param>
    public void ShowText(String msg)
    { }


    /// <summary>
    /// 查询access_token是否失效
    /// </summary>
    /// <param name="openid"></param>
    /// <param name="refresh_token"></param>
    /// <param name="expires_in"></param>
    /// <param name="LIMIT_TIME"></param>
    public void isAccessTokenIsInvalid(String openid, String access_token, long expires_in, String refresh_token, String LIMIT_TIME)
    {
        // Posts all five cached values back, with expires_in turned into text and openid as the
        // request key.
        LoadingWaiting();
        String uri = PublicEntity.HTTP_SERVICE_URL + "wxpay/isAccessTokenIsInvalid.do";
        WWWForm wwwform = new WWWForm();
        wwwform.AddField("openid", openid);
        wwwform.AddField("access_token", access_token);
        wwwform.AddField("expires_in", expires_in.ToString());
        wwwform.AddField("refresh_token", refresh_token);
        wwwform.AddField("LIMIT_TIME", LIMIT_TIME);
        StartCoroutine(HttpManager.SendHttpRequest(uri, wwwform, openid, null));
    }

    /// <summary>
    /// 读取本地存储的access_token
    /// </summary>
    private void GetAccessTokenInfo()
    {
        String readWxPath = PublicEntity.APP_PATH + '/' + PublicEntity.WXUSER_INFO;
        String wxUserNoEenc = PublicUtils.ReadFileStr(readWxPath);
        // A cached record leads to a validity check with the stored values. Without one,
        // authorization starts on the native side.
        if (wxUserNoEenc != null && wxUserNoEenc != "")
        {
            //存在 access_token缓存数据，判断时效  openid+','+access_token+','+expires_in+','+refresh_token+','+LIMIT_TIME
            String result_wxUser = EnDecryption.ConductDecrypt(wxUserNoEenc);
            string[] wxUserResult = result_wxUser.Split(',');
            String openIds = wxUserResult[0];
            String access_Token = wxUserResult[1];
            // The field order must match the comment above: openid, token, expiry, refresh token,
            // limit time.
            long expires_In = long.Parse(wxUserResult[2]);
            String refresh_Token = wxUserResult[3];
            String limit_TIME = wxUserResult[4];
            isAccessTokenIsInvalid(openIds, access_Token, expires_In, refresh_Token, limit_TIME);
        }
        else
        {
            //沒有，执行微信授权登录
            SendWxLogin();
        }
    }

    /// <summary>
    /// 刷新access_token
    /// </summary>
    /// <param name="openid"></param>
    /// <param name="refresh_token"></param>
    public void refreshAccessToken(String openid, String refresh_token, long expires_in)
    {
        // Like the check above, this is keyed by openid, but it sends only openid, refresh token
        // and expiry.
        LoadingWaiting();
        String uri = PublicEntity.HTTP_SERVICE_URL + "wxpay/refreshAccessToken.do";
        WWWForm wwwform = new WWWForm();
        wwwform.AddField("openid", openid);
        wwwform.AddField("refresh_token", refresh_token);
        wwwform.AddField("expires_in", expires_in.ToString());
        StartCoroutine(HttpManager.SendHttpRequest(uri, wwwform, openid, null));
    }

    /// <summary>
    /// 微信登录
    /// </summary>
    /// <param name="LINKTEL"></param>
    /// <param name="STUNAME"></param>
    public void wxOpenIdLogin(String LINKTEL, String STUNAME)
    {
        LoadingWaiting();
        // Same endpoint as the open-id branch of LoginEnterSys, but this form also carries
        // STUNAME.
        String uri = PublicEntity.HTTP_SERVICE_URL + "wxpay/wxOpenIdLogin.do";
        string _flag = PublicEntity.LOGIN_FLAG;
        WWWForm wwwform = new WWWForm();
        wwwform.AddField("LINKTEL", LINKTEL);
        wwwform.AddField("STUNAME", STUNAME);
        wwwform.AddField("LOGIN_FLAG", _flag);
        StartCoroutine(HttpManager.SendHttpRequest(uri, wwwform, LINKTEL, null));
    }
}
