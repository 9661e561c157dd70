/*
 * Holds the logged-in account and the per-book subscription dates as static strings shared across
 * the app. InitData fills them from the encrypted, comma-separated cache file and then derives the
 * six isOpen states from the end dates through isOpen. Until InitData succeeds, the fields keep
 * their defaults of empty strings and 0.
 */
using System;

/// <summary>
/// 账号与各册的开通信息，进入主场景时从缓存的登录信息读取
/// isOpen: 0 未开通  1 已开通   2 已到期
/// </summary>
public class ExpiredUtils
{
    public static string LINKTEL = "";
    public static string STUNAME = "";
    public static string LoginMethod = "";
    public static string linkMsg = "";

    public static string STARTTIME = "";
    public static string ENDTIME = "";
    public static string STARTTIME_QD1 = "";
    public static string ENDTIME_QD1 = "";
    public static string STARTTIME_QD2 = "";
    public static string ENDTIME_QD2 = "";
    public static string STARTTIME_YLC1 = "";
    public static string ENDTIME_YLC1 = "";
    public static string STARTTIME_YLC2 = "";
    public static string ENDTIME_YLC2 = "";
    public static string STARTTIME_YLC3 = "";
    public static string ENDTIME_YLC3 = "";
    public static string STARTTIME_YLC4 = "";
    public static string ENDTIME_YLC4 = "";

    public static int isOpenQd1 = 0;
    public static int isOpenQd2 = 0;
    public static int isOpenYlc1 = 0;
    public static int isOpenYlc2 = 0;
    public static int isOpenYlc3 = 0;
    public static int isOpenYlc4 = 0;

    /// <summary>
    /// 读取缓存的登录信息，字段顺序与HttpManager写入的一致
    /// </summary>
    public static void InitData()
    {
        try
        {
            string userInfo = PublicUtils.ReadFileStr(PublicEntity.APP_PATH + "/" + PublicEntity.USER_LOGIN_INFO);
            // An empty cache leaves every field as it was.
            if (userInfo == "")
            {
                return;
            }
            // Fields are taken by position after decryption and splitting on commas.
            string[] infos = EnDecryption.ConductDecrypt(userInfo).Split(',');
            LINKTEL = infos[0];
            STUNAME = infos[1];
            STARTTIME = infos[3];
            ENDTIME = infos[4];
            STARTTIME_QD1 = infos[5];
            ENDTIME_QD1 = infos[6];
            STARTTIME_QD2 = infos[7];
            ENDTIME_QD2 = infos[8];
            STARTTIME_YLC1 = infos[9];
            ENDTIME_YLC1 = infos[10];
            STARTTIME_YLC2 = infos[11];
            ENDTIME_YLC2 = infos[12];
            STARTTIME_YLC3 = infos[13];
            ENDTIME_YLC3 = infos[14];
            STARTTIME_YLC4 = infos[15];
            ENDTIME_YLC4 = infos[16];
            LoginMethod = infos[17];
            // With only 18 fields, infos[18] throws after LoginMethod is set. The catch logs it,
            // so linkMsg and all six isOpen values keep their old values.
            linkMsg = infos[18];

            isOpenQd1 = isOpen(ENDTIME_QD1);
            isOpenQd2 = isOpen(ENDTIME_QD2);
            isOpenYlc1 = isOpen(ENDTIME_YLC1);
            isOpenYlc2 = isOpen(ENDTIME_YLC2);
            isOpenYlc3 = isOpen(ENDTIME_YLC3);
            isOpenYlc4 = isOpen(ENDTIME_YLC4);
        }
        catch (Exception e)
        {
            // Any failure, whether in decryption or from too few fields, is logged and swallowed,
            // so fields assigned before it stay set.
            UnityEngine.Debug.Log("ExpiredUtils.InitData..." + e.Message);
        }
    }

    /// <summary>
    /// 开通状态：没有日期为未开通，日期是今天或之后为已开通，否则已到期
    /// </summary>
    public static int isOpen(string endTime)
    {
        // A null or empty end date gives 0.
        if (string.IsNullOrEmpty(endTime))
        {
            return 0;
        }
        return PublicUtils.CompanyDate(endTime) ? 1 : 2;
    }
}
