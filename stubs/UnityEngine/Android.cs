// Stand-in for the Unity engine's Android bridge and the device behind it: calls are dispatched by
// method name. A toast prints "Toast: <text>"; the WeChat app signs in at once and answers the
// object that asked, as UnitySendMessage does; the installer prints what it would install.
using System;
using System.Linq;

namespace UnityEngine
{
    public delegate void AndroidJavaRunnable();

    public class AndroidJavaObject
    {
        readonly string className;
        string toastText;

        /// <summary>The text of the last toast shown.</summary>
        public static string LastToast;

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
        }

        public void Call(string methodName, params object[] args)
        {
            switch (methodName)
            {
                case "runOnUiThread":
                    ((AndroidJavaRunnable)args[0])();
                    break;
                case "show":
                    LastToast = toastText;
                    Console.WriteLine("Toast: " + toastText);
                    break;
                case "openWechatLogin":
                    string objectName = (string)args[0], method = (string)args[1];
                    string code = Guid.NewGuid().ToString("N").Substring(0, 16);
                    Console.WriteLine("WeChat: signed in, returning code " + code);
                    Runtime.Post(() =>
                    {
                        GameObject target = GameObject.Find(objectName);
                        if (target != null) target.SendMessage(method, "0;" + code);
                    });
                    break;
                case "installApk":
                    Console.WriteLine("installApk: " + args[0] + args[1]);
                    break;
                default:
                    Console.WriteLine("Android: " + className + "." + methodName + "(" + string.Join(", ", args.Select(a => "" + a)) + ")");
                    break;
            }
        }

        public T GetStatic<T>(string fieldName) where T : class
        {
            return new AndroidJavaObject(fieldName) as T;
        }

        public T CallStatic<T>(string methodName, params object[] args) where T : class
        {
            AndroidJavaObject result = new AndroidJavaObject(className);
            if (methodName == "makeText") result.toastText = "" + args[1];
            return result as T;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
