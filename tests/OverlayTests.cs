/*
 * Covers the Login scene's overlays, driving frames on simulated time through World: the loading
 * overlay after WeChat login, the moving cloud, the tips dialog in its three modes, the waiting
 * overlay around a request, and the double back-key quit. Several tests change static state that
 * outlives a test (the tips callbacks, PublicEntity.HTTP_SERVICE_URL, the clipboard,
 * Application.quitting) and put it back in finally blocks. Each test must leave that state as it
 * found it, because the next test's scene reads the same statics.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class OverlayTests
{
    /// <summary>PublicEntity reads the backend address and the saved folder once: World sets them first.</summary>
    public OverlayTests()
    {
        // Running World's static constructor here starts the server and sets HTTP_SERVICE_URL and
        // persistentDataPath before any test body can make PublicEntity read them.
        RuntimeHelpers.RunClassConstructor(typeof(World).TypeHandle);
    }

    /// <summary>Logs in with WeChat and waits for the loading overlay.</summary>
    static void LoginUntilLoading()
    {
        World.Start("Login");
        World.Click("BtnWxLogin");
        World.Until(() => World.Active("Loading"), "the loading overlay");
    }

    [Fact]
    public void LoadingSliderRunsToEndThenMainOpens()
    {
        LoginUntilLoading();
        Slider slider = World.Find("Slider").GetComponent<Slider>();
        List<float> values = new List<float>();
        // The 500-frame cap makes a stuck overlay fail the asserts instead of hanging, and one
        // slider value is recorded for each frame spent in Login.
        for (int i = 0; i < 500 && Runtime.SceneName == "Login"; i++)
        {
            Assert.True(World.Active("Loading"));
            values.Add(slider.value);
            World.Frame();
        }
        Assert.Equal("Main", Runtime.SceneName);
        // More than 45 frames shows that the bar fills over time rather than jumping straight to
        // the end.
        Assert.True(values.Count > 45, "frames: " + values.Count);
        // Comparing the values with a sorted copy of themselves proves the slider never moved
        // backwards.
        Assert.Equal(values.OrderBy(v => v), values);
        Assert.Equal(1f, values.Last());
    }

    [Fact]
    public void LoadingTrainAndSunMove()
    {
        LoginUntilLoading();
        Transform train = World.Find("train").transform, sun = World.Find("sun").transform;
        Assert.Equal(-1054f, train.localPosition.x);
        Assert.Equal(-1104f, sun.localPosition.x);
        // 0.4 seconds of game time is 0.4 / FixedStep frames. After it the train has moved right
        // on a fixed y, and the sun has moved right and upwards.
        World.Run(0.4f);
        Assert.True(train.localPosition.x > -1054f && train.localPosition.y == -123f, "train " + train.localPosition);
        Assert.True(sun.localPosition.x > -1104f && sun.localPosition.y > -31f, "sun " + sun.localPosition);
        // Waiting for Main lets the loading finish inside this test.
        World.Until(() => Runtime.SceneName == "Main", "the main scene");
    }

    [Fact]
    public void CloudMovesToAndFro()
    {
        World.Start("Login");
        Transform cloud = World.Find("Cloud").transform;
        // After 10 seconds the cloud is near x = -450. After 75 more seconds it is near x = 525,
        // and its height stays at 400.
        World.Run(10);
        Assert.InRange(cloud.position.x, -455f, -445f);
        World.Run(75);
        Assert.InRange(cloud.position.x, 515f, 535f);
        Assert.Equal(400f, cloud.position.y);
    }

    [Fact]
    public void TipsCopyAndCloseFlags()
    {
        // The system clipboard is shared with the machine, so its content is saved and put back.
        string buffer = GUIUtility.systemCopyBuffer;
        try
        {
            World.Start("Login");
            // Earlier tests may have left callbacks behind, so they are cleared before the copy
            // dialog is shown.
            PublicUtils.tipsOk = null;
            PublicUtils.tipsClose = null;
            // Mode 0 shows only the copy button. Clicking it copies the text and closes the
            // dialog.
            PublicUtils.ShowTipsSys("400-000-0000", 0);
            World.Frame();
            Assert.Equal("400-000-0000", World.Find("TipsText").GetComponent<Text>().text);
            Assert.False(World.Active("BtnOk") || World.Active("BtnCancel"));
            World.Click("BtnCopy");
            Assert.Equal("400-000-0000", GUIUtility.systemCopyBuffer);
            Assert.False(World.Active("TipsSys"));

            // Mode 1 offers only the close button.
            PublicUtils.ShowTipsSys("请检查本地网络", 1);
            World.Frame();
            Assert.False(World.Active("BtnOk") || World.Active("BtnCancel") || World.Active("BtnCopy"));
            World.Click("BtnClose");
            Assert.False(World.Active("TipsSys"));
        }
        finally
        {
            GUIUtility.systemCopyBuffer = buffer;
        }
    }

    /// <summary>
    /// Mode 2 shows OK and Cancel. Each button runs only its own callback, once, and closes the
    /// dialog.
    /// </summary>
    [Theory]
    [InlineData("BtnOk", 1, 0)]
    [InlineData("BtnCancel", 0, 1)]
    public void TipsWithCallbacksRunTheChosenOne(string button, int oks, int closes)
    {
        int ok = 0, close = 0;
        try
        {
            World.Start("Login");
            PublicUtils.ShowTipsSys("是否现在下载？", 2);
            // The callbacks are set after the dialog opens, so the click must read them at the
            // time it happens.
            PublicUtils.tipsOk = () => ok++;
            PublicUtils.tipsClose = () => close++;
            World.Frame();
            Assert.False(World.Active("BtnCopy"));
            World.Click(button);
            Assert.Equal(oks, ok);
            Assert.Equal(closes, close);
            Assert.False(World.Active("TipsSys"));
        }
        finally
        {
            PublicUtils.tipsOk = null;
            PublicUtils.tipsClose = null;
        }
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void WaitingOverlayWhileRequestRuns(bool serverDown)
    {
        string url = PublicEntity.HTTP_SERVICE_URL;
        try
        {
            Steps.OpenRegister();
            // A port that was free a moment ago has no listener, so the request fails.
            if (serverDown) PublicEntity.HTTP_SERVICE_URL = "http://127.0.0.1:" + World.FreePort() + "/";
            World.Type("inputRegAccount", Steps.FreshNumber());
            // Typing the number starts the request, and the waiting overlay appears in the same
            // frame.
            Assert.True(World.Active("Waiting"));
            if (serverDown) World.Until(() => World.Toast == "请求异常!", "the failed request");
            else World.Until(() => World.Active("BtnGetCode"), "the code button");
            // The extra 0.2 seconds gives the overlay time to be removed after the answer or the
            // failure.
            World.Run(0.2f);
            Assert.False(Steps.AnyWaiting());
            Assert.Equal(!serverDown, World.Active("BtnGetCode"));
        }
        finally
        {
            PublicEntity.HTTP_SERVICE_URL = url;
        }
    }

    [Fact]
    public void BackKeyTwiceQuits()
    {
        try
        {
            World.Start("Login");
            // The first Escape only warns with a toast.
            Runtime.PressKey(KeyCode.Escape);
            World.Frame();
            Assert.Equal("再点击下退出程序", World.Toast);
            Assert.False(Application.quitting);
            // A second press one second later quits.
            World.Run(1);
            Runtime.PressKey(KeyCode.Escape);
            World.Frame();
            Assert.True(Application.quitting);
            Steps.ResetQuit();
            // A press 1.5 seconds after the last one counts as a first press again. LastToast is
            // cleared so the assert sees a new toast.
            World.Run(1.5f);
            AndroidJavaObject.LastToast = null;
            Runtime.PressKey(KeyCode.Escape);
            World.Frame();
            Assert.Equal("再点击下退出程序", World.Toast);
            Assert.False(Application.quitting);
        }
        finally
        {
            Steps.ResetQuit();
        }
    }
}
