/*
 * Tests the download panel, the handling of a failed download and CourseManager's size check on
 * resource files. Downloaded files go under the saved folder's Res directory. A file counts as
 * complete only when its length equals the sample copy that MainHelper.Sample points at. The
 * static licence flag is reset in finally so later tests start from 0.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DownloadTests
{
    /// <summary>
    /// Book A's eighteen expected files: for each n from 1 to 9, qd_n.ab and qd_n_2.mp4, for
    /// example qd_1.ab and qd_1_2.mp4.
    /// </summary>
    static readonly string[] BookA = Enumerable.Range(1, 9).SelectMany(n => new[] { "qd_" + n + ".ab", "qd_" + n + "_2.mp4" }).ToArray();

    static bool Downloaded(string name)
    {
        FileInfo file = new FileInfo(MainHelper.Res(name));
        // Only lengths are compared, so a file of the right size counts as downloaded whatever its
        // contents.
        return file.Exists && file.Length == new FileInfo(MainHelper.Sample(name)).Length;
    }

    [Fact]
    public void DownloadPanelFetchesAnOpenBook()
    {
        MainHelper.Register();
        try
        {
            World.Click("BtnMenu");
            Transform state = World.Find("Slot_0").transform.Find("State");
            Assert.True(state.Find("Pending").gameObject.activeSelf);
            World.Click("BtnDown_0");
            Assert.Equal("该册未激活,请到个人中心激活!", World.Toast);
            // A refused download must not even create the Res folder.
            Assert.False(Directory.Exists(World.Save + "/Res/"));

            ExpiredUtils.isOpenQd1 = 1;
            World.Click("BtnDown_0");
            Assert.EndsWith("%", state.Find("Percent").GetComponent<Text>().text);
            World.Click("BtnDownClose");
            Assert.Equal("下载中,请稍等!", World.Toast);
            Assert.True(World.Active("Down"));
            // World.Until runs frames until every one of the eighteen files matches its sample's
            // length.
            World.Until(() => BookA.All(Downloaded), "book A's files");
            World.Run(1);
            // Opened again, the panel finds nothing left to fetch.
            World.Click("BtnDownClose");
            World.Click("BtnMenu");
            Assert.False(state.Find("Pending").gameObject.activeSelf);
            World.Click("BtnDown_0");
            Assert.Equal("已无资源下载!", World.Toast);
        }
        finally
        {
            ExpiredUtils.isOpenQd1 = 0;
        }
    }

    [Fact]
    public void AFailedDownloadEndsItsWaitAndClosesItsFile()
    {
        MainHelper.Register();
        // Nothing listens on a free port, so the request to it fails.
        string url = "http://127.0.0.1:" + World.FreePort() + "/qd_1.ab";
        AssetDataManager.GetInstance.UpdateResVersion2(url, World.Save + "/Res/", "qd_1.ab", 100);
        // The wait ends only when the file's progress has dropped back to 0 and the partial file
        // can be opened exclusively, which Closed checks.
        World.Until(() => ResUpdateManager.Instance.allprogress["qd_1.ab"] == 0 && Closed(MainHelper.Res("qd_1.ab")), "the download to give up");
    }

    static bool Closed(string path)
    {
        try
        {
            // FileShare.None throws an IOException while another handle is open, so success means
            // the download released the file. A missing file also throws an IOException subclass
            // and counts as not closed.
            using (new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None)) return true;
        }
        catch (IOException)
        {
            return false;
        }
    }

    [Fact]
    public void CourseManagerChecksFilesBySize()
    {
        MainHelper.Register();
        CourseManager courses = CourseManager.Instance;
        string path = MainHelper.Res("qd_1.ab");
        // With nothing downloaded, all 18 book A files are reported as needing download, and book
        // B lists none.
        Assert.Equal(18, courses.IsDownRes("A").Count);
        Assert.Empty(courses.IsDownRes("B"));
        // isExistsFile returns an entry while the file still needs fetching and null once its size
        // matches, as the last assertion shows.
        Assert.Equal("qd_1.ab", courses.isExistsFile(path, "qd_1.ab").AB_NAME);
        List<FileEntity> list = courses.ScanResListByABType("A");
        // The scan gives one entry per lesson, nine for book A. IS_GAME is 0 for all of them while
        // no bundle exists, and after a partial qd_1.ab is written the first entry reads 1.
        Assert.Equal(9, list.Count);
        Assert.All(list, fe => Assert.Equal(0, fe.IS_GAME));

        Directory.CreateDirectory(Path.GetDirectoryName(path));
        // A seven-byte partial file is still listed as needing download because its size differs
        // from the sample.
        File.WriteAllText(path, "partial");
        Assert.Contains(courses.IsDownRes("A"), fe => fe.AB_NAME == "qd_1.ab");
        Assert.Equal("qd_1.ab", courses.isExistsFile(path, "qd_1.ab").AB_NAME);
        Assert.Equal(1, courses.ScanResListByABType("A")[0].IS_GAME);

        File.Copy(MainHelper.Sample("qd_1.ab"), path, true);
        // Copying the sample over it makes qd_1.ab complete, which leaves 17 files to fetch.
        Assert.Equal(17, courses.IsDownRes("A").Count);
        Assert.Null(courses.isExistsFile(path, "qd_1.ab"));
    }
}
