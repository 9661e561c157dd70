/*
 * Static helpers used across the program: loading an XML list from streaming assets, showing the
 * exit and message popups, writing and reading text files, turning server JSON into UserEntity and
 * LXEntity objects, making a random code, checking the network, showing an Android toast and
 * comparing a date with today. The popup helpers each keep one loaded prefab and one live instance
 * in static fields. They create the instance under the scene object named Canvas on first use and
 * reuse it afterwards. Clicks on the message popup come back through OnOkTips and OnCancelTips,
 * which run the static callbacks tipsOk and tipsClose.
 */
using UnityEngine;
using System;
using System.IO;
using System.Xml;
using System.Text;
using System.Collections.Generic;
using LitJson;
using System.Net.NetworkInformation;
using System.Security.Cryptography;

public class PublicUtils : MonoBehaviour
{

    /// <summary>
    /// 加载XML发放
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    public static XmlNodeList LoadXml(string path)
    {
        XmlDocument doc = new XmlDocument();
        // The path is joined with a backslash, and the root element must be named ProvinceCity. If
        // no such element exists, SelectSingleNode returns null and reading ChildNodes throws.
        doc.Load(Application.streamingAssetsPath + "\\" + path);
        XmlNodeList nodeList = doc.SelectSingleNode("ProvinceCity").ChildNodes; // 获取ProvinceCity节点的所有子节点  
        return nodeList;
    }
    #region 退出提示弹框
    /// <summary>
    /// The prefab is loaded from Resources once and kept for later calls.
    /// </summary>
    private static GameObject exitSysObj;
    /// <summary>
    /// This is the single live exit popup. Once it is set, later calls only reactivate it instead
    /// of cloning the prefab again.
    /// </summary>
    private static ExitSysManager exitSysManager;
    public static void ShowExitSys()
    {
        if (exitSysObj == null)
        {
            exitSysObj = Resources.Load<GameObject>("Tips/ExitSys");
        }

        if(exitSysManager == null)
        {
            // This needs an active GameObject named Canvas in the scene. The clone is moved to the
            // end of the sibling list so it draws above the canvas's other children.
            GameObject tempClone=GameObject.Instantiate<GameObject>(exitSysObj, GameObject.Find("Canvas").transform);
            exitSysManager = tempClone.GetComponent<ExitSysManager>();
            tempClone.transform.SetAsLastSibling();
        }
        exitSysManager.gameObject.SetActive(true);
    }
    #endregion


    #region 提示弹框
     static GameObject tipsSysObj;
    /// <summary>
    /// Holds the one popup instance. When TipsSysManager destroys its own object, Unity's
    /// overloaded null check makes this field compare equal to null, so the next ShowTipsSys builds
    /// a fresh clone.
    /// </summary>
    public static TipsSysManager tipsSysManager;
    public delegate void TipsDele();
    /// <summary>
    /// OnOkTips and OnCancelTips run these callbacks. They are static and are not cleared here, so
    /// a value set for one popup stays in place for later popups until a caller replaces it.
    /// </summary>
    public static TipsDele tipsOk;
    public static TipsDele tipsClose;
    /// <param name="showContent"></param>
    /// <param name="flag">0:只有复制按钮    1：只有关闭按钮  2：确定和关闭按钮</param>
    public static void ShowTipsSys(string showContent,ushort flag)
    {
        if (tipsSysObj == null)
        {
            tipsSysObj = Resources.Load<GameObject>("Tips/TipsSys");
        }

        if (tipsSysManager == null)
        {
            GameObject tempClone= GameObject.Instantiate<GameObject>(tipsSysObj, GameObject.Find("Canvas").transform);
            tipsSysManager = tempClone.GetComponent<TipsSysManager>();
            tempClone.transform.SetAsLastSibling();
        }
        // The popup is moved to the end on every call, not only after creation. A reused popup
        // therefore still draws in front of anything added to Canvas since it was created.
        tipsSysManager.transform.SetAsLastSibling();
        tipsSysManager.gameObject.SetActive(true);
        // flag chooses the button layout. TipsSysManager.OnInitData handles 0, 1 and 2, and leaves
        // the buttons and text as they were for any other value.
        tipsSysManager.OnInitData(showContent,flag);
    }
    /// <summary>
    /// 关闭Tips提示
    /// </summary>
    public static void OnCloseTips()
    {
        if (tipsSysManager != null)
        {
            tipsSysManager.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 取消提示弹框的方法
    /// </summary>
    public static void OnCancelTips()
    {
        // The popup is hidden before the callback runs, so a callback that opens another message
        // with ShowTipsSys leaves that new message visible.
        OnCloseTips();
        if (tipsClose != null)
        {
            tipsClose();
        }
    }

    /// <summary>
    /// 确定提示弹框的方法
    /// </summary>
    public static void OnOkTips()
    {
        // The same order applies here: hide first, then run tipsOk, so a follow-up popup shown
        // from the callback is not hidden again.
        OnCloseTips();
        if (tipsOk!=null)
        {
            tipsOk();
        }
    }


    #endregion
    //写入文件方法
    public static void WriteFileInfo(string path,string fileName,string content)
    {
        string filePath = path + "/" + fileName;
        FileStream fileStream=null;
        StreamWriter sw=null;
        try
        {
            // The directory is created if it is missing.
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            // An existing file is truncated and rewritten as UTF-8 with a trailing line break. A
            // new file gets the content with the StreamWriter's default encoding and no line
            // break. Errors are only logged, so callers get no sign of failure.
            if (File.Exists(filePath))
            {
                fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write);
                sw = new StreamWriter(fileStream, System.Text.Encoding.UTF8);
               //加入换行符
                sw.WriteLine(content);

            }
            else
            {
                fileStream= new FileStream(filePath, FileMode.Create);
                sw = new StreamWriter(fileStream);
                sw.Write(content);
            }
        }
        catch(Exception e)
        {
            Debug.LogError("WriteFileInfo..." + e.Message);
        }
        finally
        {
          
            // The writer is closed before the stream so its buffered text is flushed into the
            // stream. Closing happens in finally so the file handle is released even after an
            // error.
            if (sw != null)
                sw.Close();
            if (fileStream != null)
                fileStream.Close();
        }
      
    }

    /// <summary>
    /// 读取文件内容
    /// </summary>
    /// <returns>The file string.</returns>
    /// <param name="filePath">File path.</param>
    public static string ReadFileStr(string filePath)
    {
        // The result stays empty when the file is missing or the read fails, so an empty result
        // does not tell an empty file apart from an error.
        string content = "";
        if (File.Exists(filePath))
        {
            FileStream fileStream=null;
            StreamReader sr=null;
            try
            {
                fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                sr = new StreamReader(fileStream, System.Text.Encoding.UTF8);
                content = sr.ReadToEnd();
            }
            catch (Exception e)
            {
                Debug.LogError("ReadFileStr(" + filePath + ")..." + e.Message);
            }
            finally
            {
                if(sr!=null)
                {
                    sr.Close();
                }
                if(fileStream!=null)
                {
                    fileStream.Close();
                }
            }
        }
        return content;
    }
    /// <summary>
    /// 后台发布文件集合
    /// </summary>
    /// <param name="msg"></param>
    /// <returns></returns>
    public static UserEntity getUserEntity(string msg)
    {
        // Every key below is optional. A missing key leaves its field as an empty string, or 0 for
        // expires_in. Any exception makes the whole method return null rather than a partly filled
        // entity. Causes include malformed JSON, a present key whose value is not a JSON string,
        // or a fileList item that lacks one of its eight keys or holds a non-numeric size, order
        // or IS_GAME.
        UserEntity ue =null;
        try
        {   
        
            ue = new UserEntity();

            List<FileEntity> fileList=new List<FileEntity>();
            string LINKTEL="";
            string STUNAME = "";
            string linkMsg="";
            string result = "";
            string LoginMode = "";
            string message = "";
            string code = "";
            string STARTTIME = "";
            string ENDTIME = "";

            string STARTTIME_QD1 = "";
            string ENDTIME_QD1 = "";
            string STARTTIME_QD2 = "";
            string ENDTIME_QD2 = "";

            string STARTTIME_YLC1 = "";
            string ENDTIME_YLC1 = "";
            string STARTTIME_YLC2 = "";
            string ENDTIME_YLC2 = "";
            string STARTTIME_YLC3 = "";
            string ENDTIME_YLC3 = "";
            string STARTTIME_YLC4 = "";
            string ENDTIME_YLC4 = "";

            string openFlag="";
            string Time_Start="";
            string Time_End="";
            string openid="";
            string access_token="";
            long expires_in = 0;
            string refresh_token="";

            string limitTime="";

           
         
            JsonData jd = JsonMapper.ToObject(msg);
            if (jd.ContainsKey("LINKTEL"))
            {
                LINKTEL = (string)jd["LINKTEL"];
            }
             if (jd.ContainsKey("STUNAME"))
            {
                STUNAME = (string)jd["STUNAME"];
            }
            if (jd.ContainsKey("linkMsg"))
            {
                linkMsg = (string)jd["linkMsg"];
            }

            if (jd.ContainsKey("STARTTIME"))
            {
                STARTTIME = (string)(jd["STARTTIME"]);
            }

            if (jd.ContainsKey("ENDTIME"))
            {
                ENDTIME = (string)(jd["ENDTIME"]);
            }

            if (jd.ContainsKey("STARTTIME_QD1"))
            {
                STARTTIME_QD1 = (string)(jd["STARTTIME_QD1"]);
            }

            if (jd.ContainsKey("ENDTIME_QD1"))
            {
                ENDTIME_QD1 = (string)(jd["ENDTIME_QD1"]);
            }
            if (jd.ContainsKey("STARTTIME_QD2"))
            {
                STARTTIME_QD2 = (string)(jd["STARTTIME_QD2"]);
            }

            if (jd.ContainsKey("ENDTIME_QD2"))
            {
                ENDTIME_QD2 = (string)(jd["ENDTIME_QD2"]);
            }

            if (jd.ContainsKey("STARTTIME_YLC1"))
            {
                STARTTIME_YLC1 = (string)(jd["STARTTIME_YLC1"]);
            }

            if (jd.ContainsKey("ENDTIME_YLC1"))
            {
                ENDTIME_YLC1 = (string)(jd["ENDTIME_YLC1"]);
            }

            if (jd.ContainsKey("STARTTIME_YLC2"))
            {
                STARTTIME_YLC2 = (string)(jd["STARTTIME_YLC2"]);
            }

            if (jd.ContainsKey("ENDTIME_YLC2"))
            {
                ENDTIME_YLC2 = (string)(jd["ENDTIME_YLC2"]);
            }
            if (jd.ContainsKey("STARTTIME_YLC3"))
            {
                STARTTIME_YLC3 = (string)(jd["STARTTIME_YLC3"]);
            }

            if (jd.ContainsKey("ENDTIME_YLC3"))
            {
                ENDTIME_YLC3 = (string)(jd["ENDTIME_YLC3"]);
            }
            if (jd.ContainsKey("STARTTIME_YLC4"))
            {
                STARTTIME_YLC4 = (string)(jd["STARTTIME_YLC4"]);
            }

            if (jd.ContainsKey("ENDTIME_YLC4"))
            {
                ENDTIME_YLC4 = (string)(jd["ENDTIME_YLC4"]);
            }

           
            if (jd.ContainsKey("result"))
            {
                result = (string)jd["result"];
            }
             if (jd.ContainsKey("LoginMethod"))
            {
                LoginMode = (string)jd["LoginMethod"];
            }
               if (jd.ContainsKey("CODE"))
            {
                code = (string)jd["CODE"];
            }
             if (jd.ContainsKey("message"))
            {
                message = (string)jd["message"];
            }

             if (jd.ContainsKey("OpenFlag"))
             {
                   openFlag = (string)jd["OpenFlag"];
             }

             if (jd.ContainsKey("Time_Start"))
             {
                  Time_Start = (string)jd["Time_Start"];
             }
               if (jd.ContainsKey("Time_End"))
             {
                   Time_End = (string)jd["Time_End"];
             }

             if (jd.ContainsKey("openid"))
             {
                   openid =(string)jd["openid"];
             }
              if (jd.ContainsKey("access_token"))
             {
                   access_token =(string)jd["access_token"];
             }
               if (jd.ContainsKey("expires_in"))
             {
                   // The value is parsed through ToString, so expires_in may arrive as a JSON
                   // number or as a numeric string. A value outside the long range throws, and the
                   // method then returns null.
                   expires_in = long.Parse(jd["expires_in"].ToString());
             }

                if (jd.ContainsKey("refresh_token"))
             {
                   refresh_token =(string)jd["refresh_token"];
             }

                  if (jd.ContainsKey("LIMIT_TIME"))
             {
                   limitTime =(string)jd["LIMIT_TIME"];
             }

            if (jd.ContainsKey("fileList"))
            {
                // A fileList that is present but is not an array is ignored, which leaves the list
                // empty.
                if (jd["fileList"].IsArray)
                {
                    for (int i = 0; i < jd["fileList"].Count; i++)
                    {
                        FileEntity fileEntity = new FileEntity();
                        // Each item value is read with ToString, so the text fields accept numbers
                        // or strings. RES_SIZE, RES_ORDER and IS_GAME must parse as double, int
                        // and int.
                        fileEntity.RES_ID = jd["fileList"][i]["RES_ID"].ToString();
                        fileEntity.RES_NAME = jd["fileList"][i]["RES_NAME"].ToString();
                        fileEntity.RES_SIZE = double.Parse(jd["fileList"][i]["RES_SIZE"].ToString());
                        fileEntity.RES_TYPE = jd["fileList"][i]["RES_TYPE"].ToString();
                        fileEntity.RES_ORDER = int.Parse(jd["fileList"][i]["RES_ORDER"].ToString());
                        fileEntity.AB_NAME = jd["fileList"][i]["AB_NAME"].ToString();
                        fileEntity.AB_TYPE = jd["fileList"][i]["AB_TYPE"].ToString();
                        fileEntity.IS_GAME = int.Parse(jd["fileList"][i]["IS_GAME"].ToString());
                        fileList.Add(fileEntity);
                    }
                }
            }
            ue.LINKTEL = LINKTEL;
            ue.STUNAME = STUNAME;
            ue.linkMsg = linkMsg;
            ue.STARTTIME = STARTTIME;
            ue.ENDTIME = ENDTIME;
            ue.STARTTIME_QD1 = STARTTIME_QD1;
            ue.ENDTIME_QD1 = ENDTIME_QD1;
            ue.STARTTIME_QD2 = STARTTIME_QD2;
            ue.ENDTIME_QD2 = ENDTIME_QD2;

            ue.STARTTIME_YLC1 = STARTTIME_YLC1;
            ue.ENDTIME_YLC1 = ENDTIME_YLC1;
            ue.STARTTIME_YLC2 = STARTTIME_YLC2;
            ue.ENDTIME_YLC2 = ENDTIME_YLC2;
            ue.STARTTIME_YLC3 = STARTTIME_YLC3;
            ue.ENDTIME_YLC3 = ENDTIME_YLC3;
            ue.STARTTIME_YLC4 = STARTTIME_YLC4;
            ue.ENDTIME_YLC4 = ENDTIME_YLC4;

            ue.result = result;
            ue.LoginMethod=LoginMode;
            ue.message=message;
            ue.CODE=code;
            ue.OpenFlag=openFlag;
            ue.Time_Start=Time_Start;
            ue.Time_End=Time_End;
            ue.openid=openid;
            ue.access_token=access_token;
            ue.expires_in=expires_in;
            ue.refresh_token=refresh_token;
            ue.LIMIT_TIME = limitTime;

           
            // On success fileList is never null; it is an empty list when the key is absent.
            ue.fileList = fileList;


        }
        catch
        {
            ue = null;
        }
        return ue;
    }
    /// <summary>
    /// 获取交互数据
    /// </summary>
    /// <param name="fileContent"></param>
    /// <returns></returns>
    public static LXEntity GetLxEntity(string fileContent)
    {
        // Builds timeline data: a total length and a list of entries, each holding a time, a key
        // and a state. Missing top-level keys give 0 and an empty list, and any parse or format
        // error returns null.
        LXEntity lxEntity = null;

        try
        {
            lxEntity = new LXEntity();
                  List<ConfigEntity> configList=new List<ConfigEntity>();
                   float _timeLength = 0;
        
            JsonData jd = JsonMapper.ToObject(fileContent);
            if (jd.ContainsKey("_timeLength"))
            {
                _timeLength = float.Parse( jd["_timeLength"].ToString());
            }
             if (jd.ContainsKey("_configs"))
            {
                if (jd["_configs"].IsArray)
                {
                  
                    for (int i = 0; i < jd["_configs"].Count; i++)
                    {
                        ConfigEntity configEntity = new ConfigEntity();
                        // All three fields are required in every item. One missing or non-numeric
                        // value discards the whole result.
                        configEntity._time = float.Parse(jd["_configs"][i]["_time"].ToString());
                        configEntity._key = int.Parse(jd["_configs"][i]["_key"].ToString());
                        configEntity._state = int.Parse(jd["_configs"][i]["_state"].ToString());

                        configList.Add(configEntity);
                    }
                }
            }
            lxEntity._timeLength=_timeLength;
            
            lxEntity._configs=configList;


        }
        catch
        {
            lxEntity = null;
        }
        return lxEntity;
    }
    /// <summary>
    /// 生成12位随机验证码
    /// </summary>
    /// <returns></returns>
    public static string ProduceRandom()
    {
        // The alphabet has 62 symbols: digits, upper-case letters and lower-case letters.
        string symbols = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz";
        string code = "";
        using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
        {
            byte[] buffer = new byte[1];
            // The loop runs until 12 symbols have been accepted, so the number of random bytes
            // drawn varies.
            while (code.Length < 12)
            {
                rng.GetBytes(buffer);
                // Bytes 248 to 255 are dropped because 248 is 4 × 62, so every symbol is reached
                // by exactly four byte values and none is favoured. For example, byte 70 gives 70
                // % 62 = 8, the symbol '8'. Byte 250 is discarded and another byte is drawn.
                if (buffer[0] < 248)
                {
                    code += symbols[buffer[0] % symbols.Length];
                }
            }
        }
        return code;
        
    }

    /// <summary>
    /// Sends one synchronous ping to PublicEntity.PING_IP and blocks the caller until a reply or a
    /// timeout. Any status other than Success, or any exception, gives false. The Ping is disposed
    /// in finally on every path.
    /// </summary>
    public static bool isConn() 
    {
        Ping ping = new Ping();
        try
        {
            string _ip = PublicEntity.PING_IP;
            PingReply pingReply = ping.Send(_ip);
            if (pingReply.Status != IPStatus.Success)
                return false;
            return true;
        }
        catch
        {
            return false;
        }
        finally
        {
            ping.Dispose();
        }
    }
    /// <summary>
    /// 判断当前网络是否连接可用
    /// </summary>
    public static bool IsNetAvailable
    {
        get
        {
            // This only reports whether the device has a network route, not whether a server
            // answers. isConn does an actual round trip.
            return Application.internetReachability != NetworkReachability.NotReachable;
        }
    }

    /// <summary>
    /// 判断当前网络是否为wifi
    /// </summary>
    public static bool IsWifi
    {
        get
        {
            // Unity reports any local-area connection with this value, so a wired network also
            // counts.
            return Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork;
        }
    }

    public static void ShowAndroidToastMessage(string message)
    {
        // The current Android activity is obtained through Unity's player class. Toasts must be
        // created on the UI thread, so the work is posted through runOnUiThread.
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject unityActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        if (unityActivity != null)
        {
            AndroidJavaClass toastClass = new AndroidJavaClass("android.widget.Toast");
            unityActivity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
            {
                // The duration argument 1 is Android's Toast.LENGTH_LONG.
                AndroidJavaObject toastObject = toastClass.CallStatic<AndroidJavaObject>("makeText", unityActivity, message, 1);
                toastObject.Call("show");
            }));
        }
    }

    /// <summary>
    /// 判断日期是不是当前之后的时间
    /// </summary>
    /// <param name="dateStr"></param>
    /// <returns></returns>
    public static bool CompanyDate(string dateStr)
    {
        bool IsOk = false;
        // dateStr is parsed with the current culture. An unparsable string throws out of the
        // method, because nothing here catches it.
        DateTime DateInput = Convert.ToDateTime(dateStr);
        // Today's date is formatted and parsed back to drop the time of day, giving today at
        // midnight.
        DateTime DateNow = Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-dd"));
    
        int num = DateTime.Compare(DateInput, DateNow);
        // Compare returns 0 or more when the input is today or later. Any time on today's date, or
        // any later day, gives true; the day before gives false.
        if (num >= 0)
        {
            IsOk = true;
        }
        return IsOk;


    }
}
