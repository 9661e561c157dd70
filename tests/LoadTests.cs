/*
 * Tests the Load scene's version check. A newer server version shows a tips dialog whose OK
 * downloads an installer and whose Cancel quits. A failed or missing version check goes on to
 * Login, and a missing installer gives a toast. The tests change static PublicEntity addresses,
 * Application.version and the PublicUtils tip callbacks, and restore each one in finally so later
 * tests start from the defaults.
 */
using System;
using System.IO;
using Service;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LoadTests
{
    /// <summary>PublicEntity reads the backend address and the saved folder once: World sets them first.</summary>
    public LoadTests()
    {
        // RunClassConstructor runs the static constructor at most once, so later test instances do
        // not run it again.
        RuntimeHelpers.RunClassConstructor(typeof(World).TypeHandle);
    }

    /// <summary>Starts Load with another version than the server's and waits for the tips dialog.</summary>
    static void StartWithNewVersion()
    {
        World.Start("Load");
        World.Until(() => World.Active("BtnOk"), "the update tips");
        World.Frame();
        Assert.Equal("已有新版本，是否下载新版本？", World.Find("TipsText").GetComponent<Text>().text);
    }

    [Fact]
    public void NewVersionOkDownloadsAndInstallsApk()
    {
        string version = Application.version;
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        string apk = Path.Combine(World.Save, "version", "LittleBell.apk");
        // The expected size comes from the stub server's copy of the installer, and the download
        // counts as complete when the saved file reaches that length.
        long size = new FileInfo(Path.Combine(World.Repo, "stubs/Service/data/uploadFiles/res/version/android/LittleBell.apk")).Length;
        try
        {
            Application.version = "2.0";
            // Console output is captured so the install line printed after the download can be
            // found.
            Console.SetOut(output);
            StartWithNewVersion();
            World.Click("BtnOk");
            Assert.False(World.Active("TipsSys"));
            Text txt = World.Find("txt").GetComponent<Text>();
            World.Until(() => txt.text == "下载完，正在解压资源,请稍等...", "the end of the download");
            // The slider must have moved above 0 by the time the unpacking text appears.
            Assert.True(World.Find("downSlider").GetComponent<Slider>().value > 0f, "the bar never moved");
            World.Until(() => File.Exists(apk) && new FileInfo(apk).Length == size, "the whole APK");
            // 1.1 s more of frames runs before the captured output is searched for the install
            // call with the saved path.
            World.Run(1.1f);
            Assert.Contains("installApk: " + World.Save + "/version/LittleBell.apk", output.ToString());
        }
        finally
        {
            Console.SetOut(console);
            Application.version = version;
            // The tip callbacks are static and would otherwise stay bound to this scene's handlers
            // in later tests.
            PublicUtils.tipsOk = null;
            PublicUtils.tipsClose = null;
        }
    }

    [Fact]
    public void NewVersionCancelQuits()
    {
        string version = Application.version;
        try
        {
            Application.version = "2.0";
            StartWithNewVersion();
            World.Click("BtnCancel");
            // Cancel asks the application to quit while the scene stays Load; Steps.ResetQuit
            // clears that flag in finally.
            Assert.True(Application.quitting);
            Assert.Equal("Load", Runtime.SceneName);
        }
        finally
        {
            Steps.ResetQuit();
            Application.version = version;
            PublicUtils.tipsOk = null;
            PublicUtils.tipsClose = null;
        }
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void NoNetworkOrNoVersionOpensLogin(bool reachable)
    {
        string versionUrl = PublicEntity.HTTP_SERVICE_VERSION;
        try
        {
            // There are two failure routes. With nothing listening on a free port the version
            // request fails, so Load reaches Login only after frames run. With no network, Load
            // has already switched to Login when Start returns.
            if (reachable) PublicEntity.HTTP_SERVICE_VERSION = "http://127.0.0.1:" + World.FreePort() + "/version.txt";
            else Application.internetReachability = NetworkReachability.NotReachable;
            World.Start("Load");
            Assert.Equal(reachable ? "Load" : "Login", Runtime.SceneName);
            World.Until(() => Runtime.SceneName == "Login", "the login scene");
        }
        finally
        {
            PublicEntity.HTTP_SERVICE_VERSION = versionUrl;
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        }
    }

    [Fact]
    public void ApkMissingOnServerToasts()
    {
        string data = Path.Combine(Path.GetTempPath(), "lessons-version-" + Guid.NewGuid().ToString("N"));
        string folder = Path.Combine(data, "uploadFiles/res/version/android");
        Directory.CreateDirectory(folder);
        // A temporary server on a free port serves only a version file, so the check sees a new
        // version but the installer address finds nothing.
        File.WriteAllText(Path.Combine(folder, "version.txt"), "2.0");
        string url = "http://127.0.0.1:" + World.FreePort() + "/";
        Server server = new Server(url, data);
        server.Start();
        string versionUrl = PublicEntity.HTTP_SERVICE_VERSION, apkUrl = PublicEntity.HTTP_SERVICE_VERSION_URL;
        try
        {
            PublicEntity.HTTP_SERVICE_VERSION = url + "uploadFiles/res/version/android/version.txt";
            PublicEntity.HTTP_SERVICE_VERSION_URL = url + "uploadFiles/res/version/android/LittleBell.apk";
            StartWithNewVersion();
            World.Click("BtnOk");
            // The missing installer gives a toast and the download panel never opens.
            Assert.Equal("下载版本不存在！", World.Toast);
            Assert.False(World.Active("downPanel"));
        }
        finally
        {
            PublicEntity.HTTP_SERVICE_VERSION = versionUrl;
            PublicEntity.HTTP_SERVICE_VERSION_URL = apkUrl;
            PublicUtils.tipsOk = null;
            PublicUtils.tipsClose = null;
            server.Stop();
            // The temporary data folder is deleted together with its contents.
            Directory.Delete(data, true);
        }
    }
}
