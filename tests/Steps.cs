using System;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>Steps that several tests take the same way.</summary>
public static class Steps
{
    static readonly System.Random random = new System.Random();

    /// <summary>A new 11-digit number: the server keeps accounts for the whole run.</summary>
    public static string FreshNumber()
    {
        return "13" + random.Next(0, 1000000000).ToString("D9");
    }

    public static string Saved(string name)
    {
        return Path.Combine(World.Save, name);
    }

    public static string[] SavedLogin()
    {
        return EnDecryption.ConductDecrypt(File.ReadAllText(Saved("user.txt"))).Split(',');
    }

    public static bool AnyWaiting()
    {
        return Runtime.SceneObjects().Any(go => go.name == "Waiting");
    }

    public static void ResetQuit()
    {
        typeof(Application).GetProperty("quitting").SetValue(null, false);
    }

    /// <summary>Starts Login and opens the register panel.</summary>
    public static void OpenRegister()
    {
        World.Start("Login");
        World.Click("BtnPhoneLogin");
        World.Click("BtnSelectReg");
    }

    /// <summary>Types a new number and waits for the code button.</summary>
    public static void TypeNewNumber(string number)
    {
        World.Type("inputRegAccount", number);
        World.Until(() => World.Active("BtnGetCode") && !AnyWaiting(), "the code button");
    }

    /// <summary>Registers the number up to the click on BtnReg.</summary>
    public static void Register(string number)
    {
        OpenRegister();
        TypeNewNumber(number);
        World.Click("BtnGetCode");
        World.Until(() => World.Toast == "验证码已发送!", "the code");
        World.Type("inputCode", LoginController.rememberCode);
        World.Click("BtnReg");
    }
}
