/*
 * Posts a form as a coroutine and acts on the reply's result code. Login data is encrypted and
 * saved and the main scene opened, while activation, verification code and WeChat token results go
 * to the controllers. Any other code shows the server message, and network errors or empty or "-1"
 * replies show a toast. Once the response arrives, the request is disposed and the waiting screen
 * removed on every path.
 */
using LitJson;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class HttpManager : MonoBehaviour
{
	#region 发送http请求

	/// <summary>
	/// 发送http请求
	/// </summary>
	/// <param name="SERVICE_URL"></param>
	/// <param name="wwwForm"></param>
	/// <param name="hardnum"></param>
	/// <param name="gObj"></param>
	public static IEnumerator SendHttpRequest(string SERVICE_URL, WWWForm wwwForm, string hardnum, GameObject gObj)
	{
		UnityWebRequest webRequest = UnityWebRequest.Post(SERVICE_URL, wwwForm);
		// The timeout is in seconds. The coroutine resumes once the request finishes, fails or
		// times out.
		webRequest.timeout =30;
		//发送请求
		yield return webRequest.SendWebRequest();
		// The try opens after the yield because C# does not allow yield return inside a try block
		// that has a catch clause.
		try
		{
			string responseMsg = "";
			if (webRequest.isHttpError || webRequest.isNetworkError)
			{
				Debug.Log(webRequest.error);
				//Tips提示
				PublicUtils.ShowAndroidToastMessage("请求异常!");
			}
			else
			{
				responseMsg = webRequest.downloadHandler.text;
				if (string.IsNullOrEmpty(responseMsg) || responseMsg == "-1")
				{
					PublicUtils.ShowAndroidToastMessage("请求服务器超时!");
				}
				else
				{
					//解析Json字符串
					UserEntity user = PublicUtils.getUserEntity(responseMsg);
					// A null parse result falls through with no message, leaving only the cleanup
					// in finally.
					if (user != null)
					{
						string LINKTEL = user.LINKTEL;
						string STUNAME = user.STUNAME;
						string linkMsg = user.linkMsg;
						string result = user.result;
						string LoginMethod = user.LoginMethod;
						string message = user.message;
						string STARTTIME = user.STARTTIME;
						string ENDTIME = user.ENDTIME;
						string STARTTIME_QD1 = user.STARTTIME_QD1;
						string ENDTIME_QD1 = user.ENDTIME_QD1;
						string STARTTIME_QD2 = user.STARTTIME_QD2;
						string ENDTIME_QD2 = user.ENDTIME_QD2;
						string STARTTIME_YLC1 = user.STARTTIME_YLC1;
						string ENDTIME_YLC1 = user.ENDTIME_YLC1;
						string STARTTIME_YLC2 = user.STARTTIME_YLC2;
						string ENDTIME_YLC2 = user.ENDTIME_YLC2;
						string STARTTIME_YLC3 = user.STARTTIME_YLC3;
						string ENDTIME_YLC3 = user.ENDTIME_YLC3;
						string STARTTIME_YLC4 = user.STARTTIME_YLC4;
						string ENDTIME_YLC4 = user.ENDTIME_YLC4;
						if (result == PublicEntity.LOGIN_SUCCESS || result == PublicEntity.REG_SUCCESS)
						{
							// Nineteen comma-joined fields in a fixed order, with a literal 0 as
							// the third. A field's position is its only key, so the order has to
							// be kept.
							string loginInfo = LINKTEL + "," + STUNAME + "," + 0 + ","
								+ STARTTIME + "," + ENDTIME + "," + STARTTIME_QD1 + ","
								+ ENDTIME_QD1 + "," + STARTTIME_QD2 + "," + ENDTIME_QD2
								+ "," + STARTTIME_YLC1 + "," + ENDTIME_YLC1 + ","
								+ STARTTIME_YLC2 + "," + ENDTIME_YLC2 + "," + STARTTIME_YLC3 
								+ "," + ENDTIME_YLC3 + "," + STARTTIME_YLC4 + "," 
								+ ENDTIME_YLC4 + "," + LoginMethod + "," + linkMsg;
							string encryInfo = EnDecryption.ConductEncryption(loginInfo);
							List<FileEntity> fileList = user.fileList;
							// The course file list is rewritten only when the reply carries one,
							// so a reply without it keeps the previously cached file.
							if (fileList != null && fileList.Count > 0)
							{
								string fileJson = JsonMapper.ToJson(fileList);
								PublicUtils.WriteFileInfo(PublicEntity.APP_PATH, PublicEntity.FILE_CLASS_INFO, fileJson);   //把课的资源文件列表写入缓存里
							}
							//将加密后的登录信息存入系统缓存
							PublicUtils.WriteFileInfo(PublicEntity.APP_PATH, PublicEntity.USER_LOGIN_INFO, encryInfo);
							// The main scene is entered only after the saved files are written.
							BaseController.Instance.EnterMainScene("Main");
						}
						//账号激活
						else if (result == PublicEntity.ACTIVE_ACCOUNT_SUCCESS)
						{
							string OpenFlag = user.OpenFlag;
							string Time_Start = user.Time_Start;
							string Time_End = user.Time_End;
							PersonController.Instance.AcitveSuccess(OpenFlag, Time_Start, Time_End);
						}
						// 用户存在，账号无效
						else if (result == PublicEntity.ACCOUNT_CAN_USED)
						{
							// This is the only use of gObj: the object the caller passed in is
							// shown.
							gObj.SetActive(true);
						}
						//发送验证码成功
						else if (result == PublicEntity.SEND_CODE_SUCCESS)
						{
							string CODE = user.CODE;
							LoginController.rememberCode = CODE;
							PublicUtils.ShowAndroidToastMessage("验证码已发送!");
						}
						//微信 通过AUTHCODE获取ACCESS_TOKEN
						else if (result == PublicEntity.GET_TOKEN_SUCCESS)
						{
							string openid = user.openid;
							string access_token = user.access_token;
							long expires_in = user.expires_in;
							string refresh_token = user.refresh_token;
							string LIMIT_TIME = user.LIMIT_TIME;
							//"openid, access_token,expires_in, refresh_token, LIMIT_TIME"
							string wxInfo = openid + "," + access_token + "," + expires_in + "," + refresh_token + "," + LIMIT_TIME;
							string encryInfo = EnDecryption.ConductEncryption(wxInfo);
							PublicUtils.WriteFileInfo(PublicEntity.APP_PATH, PublicEntity.WXUSER_INFO, encryInfo);  //持久化存储微信返回的参数信息
							Debug.Log("GET_TOKEN_SUCCESS...." + "openid=" + openid);
							LoginController.GetInstance.isAccessTokenIsInvalid(openid, access_token, expires_in, refresh_token, LIMIT_TIME);
						}
						//获取ACCESS_TOKEN有效,微信Openid登录系统
						else if (result == PublicEntity.ACCESS_TOKEN_SUCCESS)
						{
							string openid = user.openid;
							Debug.Log("ACCESS_TOKEN_SUCCESS...." + "openid=" + openid + ";" +"STUNAME="+ STUNAME);
							LoginController.GetInstance.wxOpenIdLogin(openid, STUNAME);
						}
						//获取ACCESS_TOKEN无效，获取结果，密钥token已过期,使用refresh_token刷新以获取新token;重新授权
						else if (result == PublicEntity.ACCESS_TOKEN_FAIL)
						{
							string refresh_token = user.refresh_token;
							string openid = user.openid;
							long expires_in = user.expires_in;
							Debug.Log("ACCESS_TOKEN_FAIL...." + "openid" + openid + ";expires_in=" + expires_in);
							//再次获取token的合法性
							LoginController.GetInstance.refreshAccessToken(openid, refresh_token, expires_in);
						}
						//重新获取token合法性成功
						else if (result == PublicEntity.REGET_TOKEN_SUCCESS)
						{
							string access_token = user.access_token;
							string LIMIT_TIME = user.LIMIT_TIME;
							string wxInfoFile = PublicEntity.APP_PATH + "/" + PublicEntity.WXUSER_INFO;
							string wxInfo = PublicUtils.ReadFileStr(wxInfoFile);
							// If the saved WeChat file is missing or empty, this result does
							// nothing beyond the final cleanup.
							if (wxInfo != null && wxInfo != "")
							{
								//解密
								string decryInfo = EnDecryption.ConductDecrypt(wxInfo);
								// Fields 0, 2 and 3 are the openid, expires_in and refresh_token
								// saved by the GET_TOKEN_SUCCESS branch. Only access_token and
								// LIMIT_TIME are replaced before the line is encrypted and saved
								// again.
								string[] wxUserInfo = decryInfo.Split(new char[] { ',' });
								string openid = wxUserInfo[0];
								long expires_in = long.Parse(wxUserInfo[2]);
								string refresh_token = wxUserInfo[3];
								//"openid, access_token,expires_in, refresh_token, LIMIT_TIME"
								string wxInfos = openid + "," + access_token + "," + expires_in + "," + refresh_token + "," + LIMIT_TIME;
								string encryInfo = EnDecryption.ConductEncryption(wxInfos);
								Debug.Log("REGET_TOKEN_SUCCESS...." + "openid=" + openid);
								PublicUtils.WriteFileInfo(PublicEntity.APP_PATH, PublicEntity.WXUSER_INFO, encryInfo);  //重新持久化存储微信返回的参数信息
								LoginController.GetInstance.wxOpenIdLogin(openid, STUNAME);
							}
						}
						//重新获取token合法性失败
						else if (result == PublicEntity.REGET_TOKEN_FAIL)
						{
							Debug.Log("REGET_TOKEN_FAIL....");
							//Tips提示
							PublicUtils.ShowAndroidToastMessage("重新获取token失败");
						}
						else
						{
							PublicUtils.ShowAndroidToastMessage(message);
						}
					}
				}
			}
		}
		//捕捉抛出的异常
		catch (System.Exception e)
		{
			// Exceptions from parsing or the controllers are only logged, and the user sees no
			// message.
			Debug.Log("请求异常..." + e.Message);
		}
		finally
		{
			// Runs on every path after the response arrives, including exceptions.
			webRequest.Dispose();
			//销毁等待界面
			BaseController.DestroyWaiting();
		}
	}
	#endregion
}
