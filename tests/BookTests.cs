/*
 * Checks the Main scene's book buttons, the paged course list, ExpiredUtils' date check and Main's
 * reading of a saved login. The licence state lives in the static ExpiredUtils.isOpenQd1 and
 * isOpenQd2 fields, which the tests set directly. Each test puts them back to 0 in finally so
 * later tests do not inherit an open or expired book. Tests start from a registered account
 * through MainHelper.Register.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BookTests
{
    /// <summary>
    /// Returns the name of the sprite on the named object's Image; the tests use it to tell button
    /// and title states apart.
    /// </summary>
    static string Sprite(string name)
    {
        return World.Find(name).GetComponent<Image>().sprite.name;
    }

    [Fact]
    public void BookButtonsFollowTheLicenceAndOpenTheCourseList()
    {
        MainHelper.Register();
        try
        {
            Assert.True(World.Find("Main").GetComponent<AudioSource>().isPlaying);
            World.Click("small_1");
            Assert.Equal("该册未激活,请到个人中心激活!", World.Toast);
            // A value of 2 is the expired state, the same value isOpen returns for a past date.
            // The course panel must stay closed.
            ExpiredUtils.isOpenQd1 = 2;
            World.Click("small_1");
            Assert.Equal("该册已过期,请到个人中心激活!", World.Toast);
            Assert.False(World.Active("CoursePanel"));

            // A value of 1 is the open state. The list opens on the first course title with a full
            // first page of eight items.
            ExpiredUtils.isOpenQd1 = 1;
            World.Click("small_1");
            Assert.Equal("courseTitle_0", Sprite("courseTitle"));
            Assert.Equal(8, World.Find("MenuMiddle").transform.childCount);
            Assert.True(World.Active("Course_1"));
            World.Click("BtnReturn");
            Assert.False(World.Active("CoursePanel"));

            // Book B is open but has no resources, so it shows a tips dialog text instead of a
            // toast, and the panel stays shut.
            ExpiredUtils.isOpenQd2 = 1;
            World.Click("small_2");
            Assert.Equal("该册暂无资源，请先更新资源！", World.Find("TipsText").GetComponent<Text>().text);
            Assert.False(World.Active("CoursePanel"));
        }
        finally
        {
            ExpiredUtils.isOpenQd1 = 0;
            ExpiredUtils.isOpenQd2 = 0;
        }
    }

    [Fact]
    public void CourseListPagesEightAtATime()
    {
        MainHelper.Register();
        try
        {
            ExpiredUtils.isOpenQd1 = 1;
            World.Click("small_1");
            Transform menu = World.Find("MenuMiddle").transform;
            Assert.Equal(8, menu.childCount);
            // On the first page the arrows show LeftRight_0 and LeftRight_3; on the last page they
            // switch to LeftRight_1 and LeftRight_2.
            Assert.Equal("LeftRight_0", Sprite("left"));
            Assert.Equal("LeftRight_3", Sprite("right"));
            // Pressing left on the first page, like pressing right on the last, leaves the page
            // unchanged.
            World.Click("left");
            Assert.Equal(8, menu.childCount);
            Assert.True(World.Active("Course_1"));

            World.Click("right");
            // Nine courses make two pages: eight, then Course_9 alone.
            Assert.Equal(1, menu.childCount);
            Assert.True(World.Active("Course_9"));
            Assert.Equal("LeftRight_1", Sprite("left"));
            Assert.Equal("LeftRight_2", Sprite("right"));
            World.Click("right");
            Assert.Equal(1, menu.childCount);

            World.Click("left");
            Assert.Equal(8, menu.childCount);
            Assert.Equal("LeftRight_0", Sprite("left"));
        }
        finally
        {
            ExpiredUtils.isOpenQd1 = 0;
        }
    }

    [Fact]
    public void IsOpenTellsNoDateOpenAndExpired()
    {
        string today = DateTime.Now.ToString("yyyy-MM-dd");
        // isOpen gives 0 for an empty date, 1 for today or a later date, and 2 for a past date, so
        // today still counts as open.
        Assert.Equal(0, ExpiredUtils.isOpen(""));
        Assert.Equal(1, ExpiredUtils.isOpen(today));
        Assert.Equal(1, ExpiredUtils.isOpen(DateTime.Now.AddDays(30).ToString("yyyy-MM-dd")));
        Assert.Equal(2, ExpiredUtils.isOpen(DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd")));
    }

    [Fact]
    public void MainReadsTheSavedLogin()
    {
        string number = MainHelper.Register();
        string file = Path.Combine(World.Save, "user.txt");
        // The saved login is comma-separated text passed through EnDecryption. It must be
        // decrypted before a field can be edited and encrypted again before Main reads it.
        string[] fields = EnDecryption.ConductDecrypt(File.ReadAllText(file)).Split(',');
        // Field 8 of the saved login is book B's end date; the values set below are what Main must replace.
        fields[8] = DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd");
        File.WriteAllText(file, EnDecryption.ConductEncryption(string.Join(",", fields)));
        ExpiredUtils.LINKTEL = "";
        // isOpenQd1 starts at 2 so the test can see Main overwrite it from the saved login. Book A
        // ends at 0, and book B ends at 2 because of the past end date.
        ExpiredUtils.isOpenQd1 = 2;
        try
        {
            // keepSaved leaves the edited user.txt in place for Main to read.
            World.Start("Main", keepSaved: true);
            World.Click("BtnPerson");
            Assert.Equal(number, World.Find("Title").GetComponent<Text>().text);
            Assert.Equal(0, ExpiredUtils.isOpenQd1);
            Assert.Equal(2, ExpiredUtils.isOpenQd2);
            Text qd2 = World.Find("qd2_IsOpen").GetComponent<Text>();
            Assert.Equal("(已到期)", qd2.text);
            Assert.Equal(Color.red, qd2.color);
            World.Click("small_2");
            Assert.Equal("该册已过期,请到个人中心激活!", World.Toast);
        }
        finally
        {
            ExpiredUtils.isOpenQd1 = 0;
            ExpiredUtils.isOpenQd2 = 0;
        }
    }
}
