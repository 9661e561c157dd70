// A stand-in for the app's backend server, written from the app's callers: phone registration and login,
// codes, activation (always refused), the wxpay sign-in tokens, and the version and lesson files of a data folder.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web;
using LitJson;

namespace Service
{
    /// <summary>
    /// The server: an HttpListener on one prefix, answering the app's .do addresses from in-memory
    /// accounts, codes and tokens, and serving files from the data folder.
    /// </summary>
    public class Server
    {
        const string LinkMsg = "400-000-0000";
        const long ExpiresIn = 7200;

        static readonly string[] TimeFields =
        {
            "STARTTIME", "ENDTIME", "STARTTIME_QD1", "ENDTIME_QD1", "STARTTIME_QD2", "ENDTIME_QD2",
            "STARTTIME_YLC1", "ENDTIME_YLC1", "STARTTIME_YLC2", "ENDTIME_YLC2",
            "STARTTIME_YLC3", "ENDTIME_YLC3", "STARTTIME_YLC4", "ENDTIME_YLC4"
        };

        class Account
        {
            public string LINKTEL;
            public string STUNAME;
            public string LoginMethod;
        }

        class WxToken
        {
            public string AccessToken;
            public string RefreshToken;
            public DateTime Limit;
            public string STUNAME;
        }

        readonly string prefix;
        readonly string prefixPath;
        readonly string dataFolder;
        readonly HttpListener listener = new HttpListener();
        Thread loopThread;

        // All state below is guarded by this lock.
        readonly object stateLock = new object();
        readonly Random random = new Random();
        readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>();
        readonly Dictionary<string, string> codes = new Dictionary<string, string>();
        readonly HashSet<string> usedWxCodes = new HashSet<string>();
        readonly Dictionary<string, WxToken> tokens = new Dictionary<string, WxToken>();

        public Server(string prefix, string dataFolder)
        {
            this.prefix = prefix;
            this.prefixPath = new Uri(prefix).AbsolutePath;
            this.dataFolder = Path.GetFullPath(dataFolder);
        }

        public void Start()
        {
            listener.Prefixes.Add(prefix);
            listener.Start();
            loopThread = new Thread(Loop);
            loopThread.IsBackground = true;
            loopThread.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        /// <summary>
        /// Makes every access token issued so far stale, so the next check answers ACCESS_TOKEN_FAIL.
        /// </summary>
        public void ExpireTokens()
        {
            lock (stateLock)
            {
                foreach (WxToken token in tokens.Values)
                {
                    token.Limit = DateTime.MinValue;
                }
            }
        }

        void Loop()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    // The listener was closed.
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        void Handle(HttpListenerContext context)
        {
            try
            {
                string path = Uri.UnescapeDataString(context.Request.Url.AbsolutePath);
                string relative = path.StartsWith(prefixPath) ? path.Substring(prefixPath.Length) : path;
                if (relative.EndsWith(".do"))
                {
                    JsonData answer = Answer(relative, ReadForm(context.Request));
                    if (answer == null)
                    {
                        context.Response.StatusCode = 404;
                    }
                    else
                    {
                        byte[] body = new UTF8Encoding(false).GetBytes(answer.ToJson());
                        context.Response.ContentType = "application/json; charset=utf-8";
                        context.Response.ContentLength64 = body.Length;
                        context.Response.OutputStream.Write(body, 0, body.Length);
                    }
                }
                else
                {
                    ServeFile(context, relative);
                }
                context.Response.Close();
            }
            catch (Exception)
            {
                // A failed request (or one the listener has already answered) drops its connection.
                context.Response.Abort();
            }
        }

        static NameValueCollection ReadForm(HttpListenerRequest request)
        {
            using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                return HttpUtility.ParseQueryString(reader.ReadToEnd(), Encoding.UTF8);
            }
        }

        JsonData Answer(string address, NameValueCollection form)
        {
            switch (address)
            {
                case "mobileUsers/hasAccount.do": return HasAccount(form["ACCOUNT"] ?? "");
                case "mobileUsers/sendCode.do": return SendCode(form["ACCOUNT"] ?? "");
                case "mobileUsers/regUser.do": return RegUser(form["LINKTEL"] ?? "", form["CODE"] ?? "");
                case "mobileUsers/login.do": return Login(form["LINKTEL"] ?? "");
                case "mobileUsers/activeAccount.do": return Fail("FAIL", "激活码无效!");
                case "wxpay/getAccessToken.do": return GetAccessToken(form["code"] ?? "");
                case "wxpay/isAccessTokenIsInvalid.do": return CheckAccessToken(form);
                case "wxpay/refreshAccessToken.do": return RefreshAccessToken(form);
                case "wxpay/wxOpenIdLogin.do": return WxOpenIdLogin(form["LINKTEL"] ?? "", form["STUNAME"] ?? "");
                default: return null;
            }
        }

        #region 手机号账号

        JsonData HasAccount(string account)
        {
            if (account == "")
            {
                return Fail("FAIL", "请输入手机号!");
            }
            lock (stateLock)
            {
                if (accounts.ContainsKey(account))
                {
                    return Fail("FAIL", "该手机号已注册!");
                }
            }
            return Result("ACCOUNT_CAN_USED");
        }

        JsonData SendCode(string account)
        {
            if (account == "")
            {
                return Fail("FAIL", "请输入手机号!");
            }
            string code;
            lock (stateLock)
            {
                code = random.Next(0, 1000000).ToString("D6");
                codes[account] = code;
            }
            // Stands in for the SMS gateway: the code is shown on this console as well.
            Console.WriteLine("SMS to " + account + ": code " + code);
            JsonData answer = Result("SEND_CODE_SUCCESS");
            answer["CODE"] = code;
            return answer;
        }

        JsonData RegUser(string linkTel, string code)
        {
            Account account;
            lock (stateLock)
            {
                string kept;
                if (code == "" || !codes.TryGetValue(linkTel, out kept) || kept != code)
                {
                    return Fail("CODE_FAIL", "验证码不正确!");
                }
                if (accounts.ContainsKey(linkTel))
                {
                    return Fail("REG_ACCOUNT_FAIL", "该手机号已注册!");
                }
                codes.Remove(linkTel);
                account = new Account { LINKTEL = linkTel, STUNAME = "", LoginMethod = "0" };
                accounts[linkTel] = account;
            }
            return UserAnswer("REG_SUCCESS", account);
        }

        JsonData Login(string linkTel)
        {
            Account account;
            lock (stateLock)
            {
                if (!accounts.TryGetValue(linkTel, out account) || account.LoginMethod != "0")
                {
                    return Fail("ACCOUNT_NO_EXISTS", "账号不存在!");
                }
            }
            return UserAnswer("LOGIN_SUCCESS", account);
        }

        #endregion

        #region wxpay 登录

        JsonData GetAccessToken(string code)
        {
            WxToken token;
            string openid = "o" + Sha1Hex(code).Substring(0, 27);
            lock (stateLock)
            {
                if (code == "" || usedWxCodes.Contains(code))
                {
                    return Fail("GET_TOKEN_FAIL", "授权码无效!");
                }
                usedWxCodes.Add(code);
                token = new WxToken
                {
                    AccessToken = NewToken(),
                    RefreshToken = NewToken(),
                    Limit = DateTime.Now.AddSeconds(ExpiresIn),
                    STUNAME = "用户" + openid.Substring(1, 4)
                };
                tokens[openid] = token;
            }
            JsonData answer = Result("GET_TOKEN_SUCCESS");
            answer["openid"] = openid;
            answer["access_token"] = token.AccessToken;
            answer["expires_in"] = ExpiresIn;
            answer["refresh_token"] = token.RefreshToken;
            answer["LIMIT_TIME"] = FormatTime(token.Limit);
            return answer;
        }

        JsonData CheckAccessToken(NameValueCollection form)
        {
            string openid = form["openid"] ?? "";
            string accessToken = form["access_token"] ?? "";
            lock (stateLock)
            {
                WxToken token;
                if (tokens.TryGetValue(openid, out token) && accessToken != ""
                    && token.AccessToken == accessToken && DateTime.Now < token.Limit)
                {
                    JsonData success = Result("ACCESS_TOKEN_SUCCESS");
                    success["openid"] = openid;
                    success["STUNAME"] = token.STUNAME;
                    return success;
                }
            }
            long expiresIn;
            long.TryParse(form["expires_in"], out expiresIn);
            JsonData answer = Result("ACCESS_TOKEN_FAIL");
            answer["openid"] = openid;
            answer["refresh_token"] = form["refresh_token"] ?? "";
            answer["expires_in"] = expiresIn;
            return answer;
        }

        JsonData RefreshAccessToken(NameValueCollection form)
        {
            string openid = form["openid"] ?? "";
            string refreshToken = form["refresh_token"] ?? "";
            WxToken token;
            lock (stateLock)
            {
                if (!tokens.TryGetValue(openid, out token) || refreshToken == "" || token.RefreshToken != refreshToken)
                {
                    return Fail("REGET_TOKEN_FAIL", "刷新凭证无效!");
                }
                token.AccessToken = NewToken();
                token.Limit = DateTime.Now.AddSeconds(ExpiresIn);
            }
            JsonData answer = Result("REGET_TOKEN_SUCCESS");
            answer["openid"] = openid;
            answer["access_token"] = token.AccessToken;
            answer["LIMIT_TIME"] = FormatTime(token.Limit);
            answer["STUNAME"] = token.STUNAME;
            return answer;
        }

        JsonData WxOpenIdLogin(string openid, string stuName)
        {
            if (openid == "")
            {
                return Fail("ACCOUNT_NO_EXISTS", "账号不存在!");
            }
            Account account;
            lock (stateLock)
            {
                if (!accounts.TryGetValue(openid, out account))
                {
                    account = new Account { LINKTEL = openid, STUNAME = stuName, LoginMethod = "1" };
                    accounts[openid] = account;
                }
            }
            return UserAnswer("LOGIN_SUCCESS", account);
        }

        static string NewToken()
        {
            return Guid.NewGuid().ToString("N");
        }

        static string Sha1Hex(string text)
        {
            using (SHA1 sha = SHA1.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(text));
                return BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();
            }
        }

        static string FormatTime(DateTime time)
        {
            return time.ToString("yyyy-MM-dd HH:mm:ss");
        }

        #endregion

        #region 应答

        static JsonData Result(string result)
        {
            JsonData answer = new JsonData();
            answer["result"] = result;
            return answer;
        }

        static JsonData Fail(string result, string message)
        {
            JsonData answer = Result(result);
            answer["message"] = message;
            return answer;
        }

        /// <summary>
        /// The user at the top level of the answer. No book is ever activated here, so every
        /// STARTTIME/ENDTIME is empty.
        /// </summary>
        JsonData UserAnswer(string result, Account account)
        {
            JsonData answer = Result(result);
            answer["LINKTEL"] = account.LINKTEL;
            answer["STUNAME"] = account.STUNAME;
            answer["linkMsg"] = LinkMsg;
            answer["LoginMethod"] = account.LoginMethod;
            foreach (string field in TimeFields)
            {
                answer[field] = "";
            }
            answer["fileList"] = FileList();
            return answer;
        }

        /// <summary>
        /// The catalogue's items that have a file, each with RES_SIZE measured from it.
        /// </summary>
        JsonData FileList()
        {
            JsonData list = new JsonData();
            list.SetJsonType(JsonType.Array);
            JsonData catalogue = JsonMapper.ToObject(File.ReadAllText(Path.Combine(dataFolder, "catalogue.json"), Encoding.UTF8));
            for (int i = 0; i < catalogue.Count; i++)
            {
                JsonData item = catalogue[i];
                string name = (string)item["AB_NAME"];
                string folder = Path.GetExtension(name) == ".mp4" ? "uploadFiles/res/video/" : "uploadFiles/res/android/";
                FileInfo file = new FileInfo(Path.Combine(dataFolder, folder + name));
                if (file.Exists)
                {
                    item["RES_SIZE"] = file.Length;
                    list.Add(item);
                }
            }
            return list;
        }

        #endregion

        #region 文件

        void ServeFile(HttpListenerContext context, string relative)
        {
            string file = FilePath(relative);
            string method = context.Request.HttpMethod;
            if (file == null || !File.Exists(file) || (method != "GET" && method != "HEAD"))
            {
                context.Response.StatusCode = 404;
                return;
            }
            // The app asks for "bytes=0-" and gets the whole file.
            using (FileStream stream = File.OpenRead(file))
            {
                context.Response.ContentType = "application/octet-stream";
                context.Response.ContentLength64 = stream.Length;
                if (method == "GET")
                {
                    stream.CopyTo(context.Response.OutputStream);
                }
            }
        }

        /// <summary>
        /// The data folder's file for an address, or null when the address names no servable file.
        /// </summary>
        string FilePath(string relative)
        {
            foreach (string folder in new[] { "uploadFiles/res/version/android/", "uploadFiles/res/android/", "uploadFiles/res/video/" })
            {
                if (relative.StartsWith(folder))
                {
                    string name = relative.Substring(folder.Length);
                    if (name == "" || name.Contains("/") || name.Contains("\\") || name.Contains(".."))
                    {
                        return null;
                    }
                    return Path.Combine(dataFolder, folder + name);
                }
            }
            return null;
        }

        #endregion
    }
}
