/*
 * Starts the Load scene, checks its version label and waits for it to move on to Login.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartTests
{
    [Fact]
    public void SameVersionOpensLogin()
    {
        World.Start("Load");
        Assert.Equal("Version:1.0", World.Find("version").GetComponent<Text>().text);
        World.Until(() => Runtime.SceneName == "Login", "the login scene");
    }
}
