/*
 * Covers the Login scene: policy consent and agreement pages, registering by phone with a code,
 * phone login, the remembered login that logs in by itself, and WeChat login with token refresh
 * and failed callbacks. Steps drives the shared flows and reads saved files. A saved login is
 * encrypted comma-separated text. Its field 0 holds the phone number, or for WeChat the first
 * field of wxinfo.txt, and its field 17 is 0 for phone and 1 for WeChat.
 */
using System.IO;
using System.Linq;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LoginTests
{
    [Fact]
    public void PolicyConsentAndPages()
    {
        World.Start("Login");
        // The policy text must already be filled in before any button is tried.
        Assert.NotEqual("", World.Find("policyContent").GetComponent<Text>().text);
        try
        {
            World.Click("Btn_bty");
            // Refusing consent asks the application to quit; ResetQuit clears the flag so the test
            // can go on in the same scene.
            Assert.True(Application.quitting);
        }
        finally
        {
            Steps.ResetQuit();
        }
        // Each triple is the button that opens a page, the page itself and its close button; the
        // message argument names the step that failed.
        foreach (string[] page in new[] { new[] { "UserXy", "UserXyPage", "Btn_XY_Close" }, new[] { "UserZc", "UserZcPage", "Btn_ZC_Close" } })
        {
            World.Click(page[0]);
            Assert.True(World.Active(page[1]), page[0]);
            World.Click(page[2]);
            Assert.False(World.Active(page[1]), page[2]);
        }
        World.Click("Btn_ty");
        // Agreeing stores 1 in zc.txt and hides the policy panel.
        Assert.Equal("1", File.ReadAllText(Steps.Saved("zc.txt")));
        Assert.False(World.Active("Policy"));
        World.Click("BtnPhoneLogin");
        // The same two pages also open from the phone login screen through different buttons.
        foreach (string[] page in new[] { new[] { "BtnXy", "UserXyPage", "Btn_XY_Close" }, new[] { "BtnZc", "UserZcPage", "Btn_ZC_Close" } })
        {
            World.Click(page[0]);
            Assert.True(World.Active(page[1]), page[0]);
            World.Click(page[2]);
            Assert.False(World.Active(page[1]), page[2]);
        }
    }

    [Fact]
    public void RegisterByPhoneOpensMain()
    {
        string number = Steps.FreshNumber();
        Steps.OpenRegister();
        // The code button stays hidden until a valid new number is typed.
        Assert.False(World.Active("BtnGetCode"));
        Steps.TypeNewNumber(number);
        World.Click("BtnGetCode");
        Text showTime = World.Find("showTime").GetComponent<Text>();
        // The countdown shows 60S right after the click, before the server has answered.
        Assert.Equal("60S", showTime.text);
        Assert.False(World.Active("BtnGetCode"));
        World.Until(() => World.Toast == "验证码已发送!", "the code");
        int left = int.Parse(showTime.text.TrimEnd('S'));
        World.Run(30);
        // After 30 s of frames the count must have dropped by 29 to 31 from its reading at the
        // toast; for example, 58 must become a value from 27 to 29.
        Assert.InRange(int.Parse(showTime.text.TrimEnd('S')), left - 31, left - 29);
        // 31 more seconds runs past the end of the 60 s count, so the label hides and the button
        // shows CodeSprite[1].
        World.Run(31);
        Assert.False(World.Active("showTime"));
        Assert.Same(LoginController.GetInstance.CodeSprite[1], World.Find("BtnGetCode").GetComponent<Image>().sprite);

        // rememberCode holds the code last sent, so typing it passes the code check.
        World.Type("inputCode", LoginController.rememberCode);
        World.Click("BtnReg");
        World.Until(() => Runtime.SceneName == "Main", "the main scene");
        string[] login = Steps.SavedLogin();
        Assert.Equal(number, login[0]);
        Assert.Equal("0", login[17]);
        JsonData catalogue = JsonMapper.ToObject(File.ReadAllText(Path.Combine(World.Repo, "stubs/Service/data/catalogue.json")));
        JsonData files = JsonMapper.ToObject(File.ReadAllText(Steps.Saved("file.txt")));
        // The saved file list must hold every catalogue AB_NAME, in the same order.
        Assert.Equal(Enumerable.Range(0, catalogue.Count).Select(i => (string)catalogue[i]["AB_NAME"]),
            Enumerable.Range(0, files.Count).Select(i => (string)files[i]["AB_NAME"]));

        Steps.OpenRegister();
        World.Type("inputRegAccount", number);
        // A number that is already registered is refused by the server as soon as it is typed, and
        // the code button stays hidden.
        World.Until(() => World.Toast == "该手机号已注册!", "the server's refusal");
        Assert.False(World.Active("BtnGetCode"));
    }

    [Theory]
    [InlineData("", "请输入手机号!")]
    [InlineData("1380013800", "请输入正确的手机号!")]
    public void RegisterNumberMistakesSendNothing(string number, string toast)
    {
        Steps.OpenRegister();
        World.Type("inputRegAccount", number);
        Assert.Equal(toast, World.Toast);
        // These mistakes are caught before any request is sent: no waiting overlay appears, and
        // after half a second there is still no code button.
        Assert.False(World.Active("Waiting"));
        World.Run(0.5f);
        Assert.False(World.Active("BtnGetCode"));
    }

    [Theory]
    [InlineData("", "", "BtnGetCode", "请输入手机号！")]
    [InlineData("1380013800", "", "BtnGetCode", "请输入正确的手机号!")]
    [InlineData("", "123456", "BtnReg", "请输入手机号！")]
    [InlineData("1380013800", "123456", "BtnReg", "请输入正确的手机号!")]
    [InlineData(null, "", "BtnReg", "请输入验证码!")]
    [InlineData(null, "wrong", "BtnReg", "输入的验证码不正确!")]
    public void RegisterMistakesToastAndSendNothing(string number, string code, string button, string toast)
    {
        Steps.OpenRegister();
        Steps.TypeNewNumber(Steps.FreshNumber());
        // A null number leaves the fresh valid number in place, so in those cases only the code is
        // at fault.
        if (number != null) World.Type("inputRegAccount", number);
        World.Type("inputCode", code);
        // rememberCode is read before the click so the test can show that a failed attempt sends
        // no new code.
        string remembered = LoginController.rememberCode;
        AndroidJavaObject.LastToast = null;
        World.Click(button);
        Assert.Equal(toast, World.Toast);
        Assert.False(World.Active("Waiting"));
        Assert.False(World.Active("showTime"));
        World.Run(0.5f);
        Assert.Equal(remembered, LoginController.rememberCode);
        Assert.Equal("Login", Runtime.SceneName);
    }

    [Fact]
    public void PhoneLoginOpensMain()
    {
        string number = Steps.FreshNumber();
        Steps.Register(number);
        World.Until(() => Runtime.SceneName == "Main", "the main scene");
        World.Start("Login");
        // The account field stays hidden until phone login is chosen.
        Assert.False(World.Active("inputAccount"));
        World.Click("BtnPhoneLogin");
        World.Type("inputAccount", number);
        World.Click("BtnLogin");
        World.Until(() => Runtime.SceneName == "Main", "the main scene");
        Assert.Equal(number, Steps.SavedLogin()[0]);
    }

    [Theory]
    [InlineData("", "请输入手机号!")]
    [InlineData("10000000000", "账号不存在!")]
    public void PhoneLoginRefused(string number, string toast)
    {
        World.Start("Login");
        World.Click("BtnPhoneLogin");
        World.Type("inputAccount", number);
        World.Click("BtnLogin");
        World.Until(() => World.Toast == toast, toast);
        World.Run(0.5f);
        Assert.Equal("Login", Runtime.SceneName);
        // A refused login writes no user.txt.
        Assert.False(File.Exists(Steps.Saved("user.txt")));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void RememberedLoginLogsInByItself(bool wechat)
    {
        string number = Steps.FreshNumber();
        if (wechat)
        {
            World.Start("Login");
            World.Click("BtnWxLogin");
        }
        else
        {
            Steps.Register(number);
        }
        World.Until(() => Runtime.SceneName == "Main", "the main scene");
        // The second start reads the login as the first start saved it again, ending in a line break.
        for (int i = 0; i < 2; i++)
        {
            World.Start("Login", keepSaved: true);
            // For a phone login the account field shows the saved number; for WeChat it stays
            // empty.
            Assert.Equal(wechat ? "" : number, World.Find("inputAccount").GetComponent<InputField>().text);
            World.Until(() => Runtime.SceneName == "Main", "the main scene");
        }
        Assert.Equal(wechat ? "1" : "0", Steps.SavedLogin()[17]);
    }

    [Fact]
    public void WeChatLoginThenRefreshedToken()
    {
        World.Start("Login");
        World.Click("BtnWxLogin");
        World.Until(() => Runtime.SceneName == "Main", "the main scene");
        string[] saved = EnDecryption.ConductDecrypt(File.ReadAllText(Steps.Saved("wxinfo.txt"))).Split(',');
        Assert.Equal("1", Steps.SavedLogin()[17]);

        File.Delete(Steps.Saved("user.txt"));
        World.Start("Login", keepSaved: true);
        // user.txt was deleted while wxinfo.txt was kept, and the server has expired its tokens,
        // so the WeChat login must refresh. The first field stays the same, the second changes,
        // and no toast appears.
        World.Server.ExpireTokens();
        World.Click("BtnWxLogin");
        World.Until(() => Runtime.SceneName == "Main", "the main scene");
        Assert.Null(World.Toast);
        string[] refreshed = EnDecryption.ConductDecrypt(File.ReadAllText(Steps.Saved("wxinfo.txt"))).Split(',');
        Assert.Equal(saved[0], refreshed[0]);
        Assert.NotEqual(saved[1], refreshed[1]);
        Assert.Equal(saved[0], Steps.SavedLogin()[0]);
    }

    [Theory]
    [InlineData("-1;取消", "取消")]
    [InlineData("-2;拒绝授权", "拒绝授权")]
    [InlineData("x", "微信授权失败")]
    [InlineData("0;a;b", "微信授权失败")]
    [InlineData("3;a", "授权失败")]
    public void WeChatCallbackWithoutCodeToasts(string message, string toast)
    {
        World.Start("Login");
        // The callback is sent directly. For -1 and -2 the toast is the text after the semicolon.
        // A message with no semicolon, or one split into three parts, gets one failure text, and
        // code 3 gets another. In every case no wxinfo.txt is written.
        World.Find("Login_Panel").SendMessage("LoginCallBack", message);
        Assert.Equal(toast, World.Toast);
        Assert.False(World.Active("Waiting"));
        World.Run(0.5f);
        Assert.Equal("Login", Runtime.SceneName);
        Assert.False(File.Exists(Steps.Saved("wxinfo.txt")));
    }
}
