using System.IO;
using UnityEngine;

/// <summary>The main scene reached as a new user reaches it: a fresh phone account registered through the server.</summary>
public static class MainHelper
{
    /// <summary>Registers a fresh number from the Login scene and waits for Main; returns the number.</summary>
    public static string Register()
    {
        // The app's static navigation state as a fresh start of the app has it.
        BaseController.clickTypeIndex = "A";
        BaseController.clickClassIndex = "0";
        BaseController.clickHjIndex = "0";
        string number = Steps.FreshNumber();
        Steps.Register(number);
        World.Until(() => Runtime.SceneName == "Main", "the main scene");
        World.Frame();
        return number;
    }

    /// <summary>From the open course list of book A: opens lesson 1, downloading it through the tips dialog.</summary>
    public static void OpenLesson1()
    {
        World.Click("Course_1");
        World.Click("BtnOk");
        World.Until(() => World.Active("LinkMiddle"), "the lesson view");
    }

    // Paths are spelt out here: a test method that names PublicEntity gets it initialised when the
    // method is compiled, which can be before World has set the server address and the saved folder.

    /// <summary>The saved-files path of a lesson file.</summary>
    public static string Res(string name)
    {
        return World.Save + "/Res/" + name;
    }

    /// <summary>The sample server's copy of a lesson file.</summary>
    public static string Sample(string name)
    {
        string folder = Path.GetExtension(name) == ".mp4" ? "video" : "android";
        return Path.Combine(World.Repo, "stubs", "Service", "data", "uploadFiles", "res", folder, name);
    }
}
