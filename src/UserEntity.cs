/*
 * A plain data holder with one settable property per value. It covers account contact and name,
 * overall and per-book start and end dates as strings, a result and message, a code and opening
 * flag with its time span, authorization tokens with a numeric expires_in, a time limit and a list
 * of FileEntity. The date property names match the static fields of ExpiredUtils.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 用户类：服务器返回的用户、验证码、激活与微信授权信息
/// </summary>
public class UserEntity
{
    public String LINKTEL { get; set; }
    public String STUNAME { get; set; }
    public String linkMsg { get; set; }
    public String STARTTIME { get; set; }
    public String ENDTIME { get; set; }
    public String STARTTIME_QD1 { get; set; }
    public String ENDTIME_QD1 { get; set; }
    public String STARTTIME_QD2 { get; set; }
    public String ENDTIME_QD2 { get; set; }
    public String STARTTIME_YLC1 { get; set; }
    public String ENDTIME_YLC1 { get; set; }
    public String STARTTIME_YLC2 { get; set; }
    public String ENDTIME_YLC2 { get; set; }
    public String STARTTIME_YLC3 { get; set; }
    public String ENDTIME_YLC3 { get; set; }
    public String STARTTIME_YLC4 { get; set; }
    public String ENDTIME_YLC4 { get; set; }
    public String result { get; set; }
    public String LoginMethod { get; set; }
    public String message { get; set; }
    public String CODE { get; set; }
    public String OpenFlag { get; set; }
    public String Time_Start { get; set; }
    public String Time_End { get; set; }
    public String openid { get; set; }
    public String access_token { get; set; }
    public long expires_in { get; set; }
    public String refresh_token { get; set; }
    public String LIMIT_TIME { get; set; }
    public List<FileEntity> fileList { get; set; }
}
