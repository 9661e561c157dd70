/*
 * Tests PublicUtils and EnDecryption without a scene. It covers encrypting and decrypting a saved
 * login, writing and reading the file, parsing server and lesson JSON into UserEntity and
 * LXEntity, and the end-date check. Broken input must give null rather than throw.
 */
using System;
using System.IO;
using Xunit;

public class UtilsTests
{
    [Fact]
    public void SavedLoginDecryptsAfterRewriteWithLineBreak()
    {
        string login = "13800000001,小明,0,,,,,,,,,,,,,,,0,400-000-0000";
        // A unique temporary folder keeps this test apart from World.Save, and the finally block
        // deletes it.
        string folder = Path.Combine(Path.GetTempPath(), "lessons-crypt-" + Guid.NewGuid().ToString("N"));
        try
        {
            string secret = EnDecryption.ConductEncryption(login);
            Assert.DoesNotContain("13800000001", secret);
            Assert.Equal(login, EnDecryption.ConductDecrypt(secret));
            // The file is written twice. What is read back ends in a line break and still decrypts
            // to the original text.
            PublicUtils.WriteFileInfo(folder, "user.txt", secret);
            PublicUtils.WriteFileInfo(folder, "user.txt", secret);
            string read = PublicUtils.ReadFileStr(folder + "/user.txt");
            Assert.EndsWith("\n", read);
            Assert.Equal(login, EnDecryption.ConductDecrypt(read));
        }
        finally
        {
            if (Directory.Exists(folder)) Directory.Delete(folder, true);
        }
    }

    [Fact]
    public void UserEntityFromServerAnswer()
    {
        UserEntity user = PublicUtils.getUserEntity(
            "{\"result\":\"GET_TOKEN_SUCCESS\",\"LINKTEL\":\"13800000001\",\"LoginMethod\":\"1\",\"expires_in\":7200,\"ENDTIME_QD1\":\"2030-01-01\"," +
            "\"fileList\":[{\"RES_ID\":\"A011\",\"RES_NAME\":\"第1课\",\"RES_SIZE\":2048,\"RES_TYPE\":\"4\",\"RES_ORDER\":1,\"AB_NAME\":\"qd_1.ab\",\"AB_TYPE\":\"A\",\"IS_GAME\":0}]}");
        Assert.Equal("GET_TOKEN_SUCCESS", user.result);
        Assert.Equal("13800000001", user.LINKTEL);
        Assert.Equal("1", user.LoginMethod);
        Assert.Equal(7200, user.expires_in);
        Assert.Equal("2030-01-01", user.ENDTIME_QD1);
        // STUNAME is missing from the JSON and is expected as an empty string, not null.
        Assert.Equal("", user.STUNAME);
        FileEntity file = Assert.Single(user.fileList);
        Assert.Equal("qd_1.ab", file.AB_NAME);
        Assert.Equal(2048, file.RES_SIZE);
        Assert.Equal(1, file.RES_ORDER);
    }

    /// <summary>
    /// The cases are a number where text is expected, text where a number is expected, a file entry
    /// with most fields missing, and an HTML error page. Each one must give null.
    /// </summary>
    [Theory]
    [InlineData("{\"result\":\"LOGIN_SUCCESS\",\"LINKTEL\":13800000001}")]
    [InlineData("{\"result\":\"GET_TOKEN_SUCCESS\",\"expires_in\":\"soon\"}")]
    [InlineData("{\"result\":\"LOGIN_SUCCESS\",\"fileList\":[{\"RES_ID\":\"A011\"}]}")]
    [InlineData("<html>502</html>")]
    public void UserEntityFromBrokenAnswerIsNull(string json)
    {
        Assert.Null(PublicUtils.getUserEntity(json));
    }

    [Fact]
    public void LxEntityFromLessonText()
    {
        LXEntity lx = PublicUtils.GetLxEntity("{\"_timeLength\":12.5,\"_configs\":[{\"_time\":1.5,\"_key\":2,\"_state\":0},{\"_time\":3,\"_key\":4,\"_state\":1}]}");
        Assert.Equal(12.5f, lx._timeLength);
        Assert.Equal(2, lx._configs.Count);
        Assert.Equal(1.5f, lx._configs[0]._time);
        Assert.Equal(4, lx._configs[1]._key);
        Assert.Equal(1, lx._configs[1]._state);
    }

    /// <summary>
    /// A config without _key, a _timeLength given as text, and plain text each give null.
    /// </summary>
    [Theory]
    [InlineData("{\"_timeLength\":12.5,\"_configs\":[{\"_time\":1.5,\"_state\":0}]}")]
    [InlineData("{\"_timeLength\":\"long\"}")]
    [InlineData("not json")]
    public void LxEntityFromBrokenTextIsNull(string json)
    {
        Assert.Null(PublicUtils.GetLxEntity(json));
    }

    /// <summary>
    /// The end date counts as open through that whole day. An end date of today (0) passes, and one
    /// of yesterday (-1) does not.
    /// </summary>
    [Theory]
    [InlineData(0, true)]
    [InlineData(-1, false)]
    public void EndDateCountsThroughToday(int days, bool open)
    {
        Assert.Equal(open, PublicUtils.CompanyDate(DateTime.Now.AddDays(days).ToString("yyyy-MM-dd")));
    }
}
