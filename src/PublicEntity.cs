/*
 * Holds shared static settings. These are the service base address, which an environment variable
 * can override; the download and resource addresses built from it; file names stored under the
 * app's persistent data folder; and status strings. The derived addresses are joined once when the
 * class initializes, so later changes to HTTP_SERVICE_URL do not reach them.
 */
using System;
using UnityEngine;

/// <summary>
/// 公共静态变量
/// </summary>
public class PublicEntity
{
    #region 资源更新下载配置信息
    /// <summary>
    /// Paths are appended with no separator, so the base address must end with a slash.
    /// </summary>
    public static String HTTP_SERVICE_URL = Environment.GetEnvironmentVariable("HTTP_SERVICE_URL") ?? "http://service.example/";
    public static String HTTP_SERVICE_VERSION = HTTP_SERVICE_URL + "uploadFiles/res/version/android/version.txt";
    public static String HTTP_SERVICE_VERSION_URL = HTTP_SERVICE_URL + "uploadFiles/res/version/android/LittleBell.apk";
    public static String HTTP_SERVICE_RES_URL = HTTP_SERVICE_URL + "uploadFiles/res/android/";

    public static String HTTP_SERVICE_RES_VIDEO_URL = HTTP_SERVICE_URL + "uploadFiles/res/video/";

    /// <summary>
    /// Set when the class initializes. The login code joins file names to it with '/'.
    /// </summary>
    public static String APP_PATH = Application.persistentDataPath;

    public static string FILE_CLASS_INFO = "file.txt";
    public static string USER_LOGIN_INFO = "user.txt";
    /// <summary>
    /// Receives "1" when the user accepts the policy on the login screen.
    /// </summary>
    public static string IS_ZC_FILE = "zc.txt";
    public static string WXUSER_INFO = "wxinfo.txt";

    public static string File_CLASS_LOG = "fileLog.txt";

    /// <summary>
    /// Sent as the LOGIN_FLAG field with the login, registration and some token forms.
    /// </summary>
    public static string LOGIN_FLAG = "ANDROID";
    public static string DOWN_FILE_NAME = "LittleBell.apk";
    public static string SAVE_URL = "/Res/";
    public static string SAVE_VERSION_URL = "/version/";
    public static string XML_PATH = "Xml\\citys.xml";
    public static string USER_MA_FILE = "ma.txt";
    public static string IS_REM_FILE = "remAcc.txt";
    public static string PING_IP = "203.0.113.10";

    //默认免登录的次数
    public static int LIMIT_LOGIN_COUNT = 30;

    #endregion

    #region http返回的状态信息
    /// <summary>
    /// Each status string's text equals its field name.
    /// </summary>
    public static String ERROR = "ERROR";
    public static String FAIL = "FAIL";
    public static String ACCOUNT_NO_EXISTS = "ACCOUNT_NO_EXISTS";
    public static String ACCOUNT_MAC_MISMATCH = "ACCOUNT_MAC_MISMATCH";
    public static String ACCOUNT_NOT_OPEN = "ACCOUNT_NOT_OPEN";
    public static String ACCOUNT_EXPIRED = "ACCOUNT_EXPIRED";
    public static String LOGIN_SUCCESS = "LOGIN_SUCCESS";

    public static String REG_SUCCESS = "REG_SUCCESS";
    public static String REG_ACCOUNT_FAIL = "REG_ACCOUNT_FAIL";
    public static String REG_HARDNUM_FAIL = "REG_HARDNUM_FAIL";
    public static String REG_PARAM_NOCOMPLETE = "REG_PARAM_NOCOMPLETE";

    public static String SEND_CODE_SUCCESS = "SEND_CODE_SUCCESS";
    public static String CODE_FAIL = "CODE_FAIL";
    public static String ACCOUNT_CAN_USED = "ACCOUNT_CAN_USED";

    public static String ACTIVE_ACCOUNT_SUCCESS = "ACTIVE_ACCOUNT_SUCCESS";

    public static String GET_TOKEN_SUCCESS = "GET_TOKEN_SUCCESS";
    public static String GET_TOKEN_FAIL = "GET_TOKEN_FAIL";
    public static String ACCESS_TOKEN_SUCCESS = "ACCESS_TOKEN_SUCCESS";
    public static String ACCESS_TOKEN_FAIL = "ACCESS_TOKEN_FAIL";
    public static String REGET_TOKEN_SUCCESS = "REGET_TOKEN_SUCCESS";
    public static String REGET_TOKEN_FAIL = "REGET_TOKEN_FAIL";
    #endregion

}
