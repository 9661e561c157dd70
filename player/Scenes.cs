// The host's part: the scenes Load, Login and Main and the prefabs Tips/TipsSys and Tips/Waiting,
// built in code as Unity would load them — objects, child order, names, components and the fields
// set in the Inspector. Art is blank placeholder sprites, named by list and index.
using System.Collections.Generic;
using System.Reflection;
using Assets.Script.Utils;
using Assets.Scripts.Manager;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public static class Scenes
{
    /// <summary>
    /// Builders are registered by name, so LoadScene("Load") and later scene loads run the matching
    /// method. Prefab builders are wrapped by Runtime.Prefab before they are registered.
    /// </summary>
    public static void Register()
    {
        Runtime.RegisterScene("Load", BuildLoad);
        Runtime.RegisterScene("Login", BuildLogin);
        Runtime.RegisterScene("Main", BuildMain);
        Runtime.RegisterPrefab("Tips/TipsSys", Runtime.Prefab(BuildTipsSys));
        // The Waiting prefab is a single object with an Image and no children.
        Runtime.RegisterPrefab("Tips/Waiting", Runtime.Prefab(() => Node("Waiting", null, typeof(Image))));
    }

    #region helpers

    /// <summary>
    /// Creates an object under the given parent, or as a root when the parent is null, and adds the
    /// listed components in order. It returns the object so calls can be chained.
    /// </summary>
    static GameObject Node(string name, Transform parent, params System.Type[] components)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent);
        foreach (System.Type t in components) go.AddComponent(t);
        return go;
    }

    /// <summary>
    /// Deactivates and returns the same object, so a node can be built hidden in one expression.
    /// </summary>
    static GameObject Hidden(GameObject go)
    {
        go.SetActive(false);
        return go;
    }

    /// <summary>
    /// Sets the local position with z at 0 and returns the object, again for chaining.
    /// </summary>
    static GameObject At(GameObject go, float x, float y)
    {
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    /// <summary>
    /// With no sprite given, the image gets a blank sprite named after the object, which
    /// Program.Show then leaves out.
    /// </summary>
    static Image Img(string name, Transform parent, Sprite sprite = null)
    {
        Image image = Node(name, parent).AddComponent<Image>();
        image.sprite = sprite ?? Blank(name);
        return image;
    }

    static Text Txt(string name, Transform parent, string text = "")
    {
        Text t = Node(name, parent).AddComponent<Text>();
        t.text = text;
        return t;
    }

    /// <summary>
    /// Every button carries an Image with a blank sprite of its own name next to the Button.
    /// </summary>
    static GameObject Btn(string name, Transform parent)
    {
        GameObject go = Node(name, parent, typeof(Image), typeof(Button));
        go.GetComponent<Image>().sprite = Blank(name);
        return go;
    }

    /// <summary>
    /// Input fields get an Image but no sprite.
    /// </summary>
    static InputField Input(string name, Transform parent)
    {
        return Node(name, parent, typeof(Image), typeof(InputField)).GetComponent<InputField>();
    }

    /// <summary>
    /// Each call makes a new sprite, so two objects with the same name still get different sprite
    /// instances.
    /// </summary>
    static Sprite Blank(string name)
    {
        return new Sprite { name = name };
    }

    /// <summary>
    /// Names run from name_0 to name_(count-1), so a sprite's list index equals its suffix.
    /// Sprites("qd1", 12) gives qd1_0 to qd1_11.
    /// </summary>
    static List<Sprite> Sprites(string name, int count)
    {
        List<Sprite> list = new List<Sprite>();
        for (int i = 0; i < count; i++) list.Add(Blank(name + "_" + i));
        return list;
    }

    /// <summary>
    /// The clip is mono at 8000 samples a second, so its length in samples is seconds times 8000.
    /// For example, 600 seconds gives 4,800,000 samples; any fraction is dropped by the int cast.
    /// </summary>
    static AudioSource Music(GameObject go, string name, float seconds)
    {
        AudioSource source = go.AddComponent<AudioSource>();
        source.clip = AudioClip.Create(name, (int)(seconds * 8000), 1, 8000, false);
        return source;
    }

    /// <summary>Sets a field as the Inspector would, private [SerializeField] ones included.</summary>
    static void Set(object target, string field, object value)
    {
        // The field is looked up by exact name on the target's runtime type. If no field matches,
        // GetField returns null and the SetValue call throws a NullReferenceException.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }

    /// <summary>The user agreement and privacy pages, hidden, each with its close button.</summary>
    static void Pages(Transform parent, string prefix)
    {
        // With prefix "User" the pages are UserXyPage and UserZcPage; with "" they are XyPage and
        // ZcPage. The content texts and close buttons have the same names in both places.
        Transform xy = Hidden(Node(prefix + "XyPage", parent)).transform;
        Txt("XyContent", xy, "用户使用协议");
        Btn("Btn_XY_Close", xy);
        Transform zc = Hidden(Node(prefix + "ZcPage", parent)).transform;
        Txt("ZcContent", zc, "隐私政策");
        Btn("Btn_ZC_Close", zc);
    }

    static GameObject Canvas()
    {
        // Every scene roots its objects under a fresh Canvas with no parent.
        return Node("Canvas", null, typeof(Canvas));
    }

    #endregion

    #region Load

    static void BuildLoad()
    {
        Transform canvas = Canvas().transform;
        // The version check component lives on the same object as the load controller.
        GameObject load = Node("LoadPanel", canvas, typeof(LoadController), typeof(UpdateVersionManager));
        Img("Bg", load.transform);
        LoadController controller = load.GetComponent<LoadController>();
        // The controller's fields point at the objects built here. The slider and its text sit
        // under downPanel, so showing or hiding downPanel covers both.
        controller.version = Txt("version", load.transform);
        controller.downPanel = Node("downPanel", load.transform);
        controller.downSlider = Node("downSlider", controller.downPanel.transform, typeof(Slider)).GetComponent<Slider>();
        controller.txt = Txt("txt", controller.downPanel.transform);
    }

    #endregion

    #region Login

    static void BuildLogin()
    {
        Transform canvas = Canvas().transform;
        GameObject panel = Node("Login_Panel", canvas, typeof(LoginController));
        // The login music is a 600-second clip on the panel object itself.
        Music(panel, "login_music", 600);
        LoginController login = panel.GetComponent<LoginController>();
        Transform bg = Node("Login_Bg", panel.transform).transform;
        Img("Bg", bg);
        // BtnWxLogin and BtnPhoneLogin are direct children of Login_Bg, beside the panels built
        // next.
        Btn("BtnWxLogin", bg);
        Btn("BtnPhoneLogin", bg);

        Transform phone = Node("PhoneLogin", bg).transform;
        login.inputAccount = Input("inputAccount", phone);
        Btn("BtnLogin", phone);
        Btn("BtnLoginClose", phone);
        Btn("BtnSelectReg", phone);
        Btn("BtnXy", phone);
        Btn("BtnZc", phone);

        Transform reg = Node("RegPanel", bg).transform;
        login.inputRegAccount = Input("inputRegAccount", reg);
        login.inputCode = Input("inputCode", reg);
        login.CodeSprite = Sprites("CodeSprite", 2);
        // The get-code button starts hidden. Its blank sprite is then replaced by the first of the
        // two CodeSprite entries, so Show lists it as <CodeSprite_0>.
        login.GetCode = Hidden(Btn("BtnGetCode", reg));
        login.GetCode.GetComponent<Image>().sprite = login.CodeSprite[0];
        login.showTime = Txt("showTime", reg);
        // The countdown text showTime also starts hidden.
        login.showTime.gameObject.SetActive(false);
        Btn("BtnReg", reg);
        Btn("BtnRegClose", reg);

        Transform policy = Node("Policy", bg).transform;
        login.policyContent = Txt("policyContent", policy);
        Btn("Btn_ty", policy);
        Btn("Btn_bty", policy);
        Btn("UserXy", policy);
        Btn("UserZc", policy);

        // The agreement and privacy pages sit under Login_Bg with the "User" prefix.
        Pages(bg, "User");

        // The cloud starts at (-600, 400). CloudEnd, a bare node at (600, 400), is handed to
        // MovingCloud as its MovePosition.
        GameObject cloud = At(Img("Cloud", canvas).gameObject, -600, 400);
        cloud.AddComponent<MovingCloud>().MovePosition = At(Node("CloudEnd", canvas), 600, 400).transform;

        // The two users share one overlay object: the login controller and the Base object's
        // BaseController both hold the same reference.
        GameObject loading = Loading(canvas);
        login.loading = loading;
        Node("Base", canvas, typeof(BaseController)).GetComponent<BaseController>().loading = loading;
    }

    /// <summary>The loading overlay that EnterMainScene shows.</summary>
    static GameObject Loading(Transform canvas)
    {
        // The overlay starts hidden and carries both loading components on the same object.
        GameObject loading = Hidden(Node("Loading", canvas, typeof(LoadingSceneManager), typeof(LoadingManager)));
        Img("Bg", loading.transform);
        Node("Slider", loading.transform, typeof(Slider));
        LoadingManager manager = loading.GetComponent<LoadingManager>();
        // train and sun are images under the overlay, assigned to the manager as GameObjects.
        manager.train = Img("train", loading.transform).gameObject;
        manager.sun = Img("sun", loading.transform).gameObject;
        return loading;
    }

    #endregion

    #region Main

    static void BuildMain()
    {
        GameObject canvasObj = Canvas();
        Transform canvas = canvasObj.transform;
        GameObject main = Node("Main", canvas, typeof(ClassTypeManager));
        Music(main, "main_music", 600);
        ClassTypeManager manager = main.GetComponent<ClassTypeManager>();
        // ClassTypeManager on Main receives all the sprite lists. Each qd list has 12 sprites,
        // ylc1 and ylc2 have 16, and ylc3 and ylc4 have 10.
        manager.qd1SpriteList = Sprites("qd1", 12);
        manager.qd2SpriteList = Sprites("qd2", 12);
        manager.ylc1SpriteList = Sprites("ylc1", 16);
        manager.ylc2SpriteList = Sprites("ylc2", 16);
        manager.ylc3SpriteList = Sprites("ylc3", 10);
        manager.ylc4SpriteList = Sprites("ylc4", 10);
        manager.courseTitleSpirtes = Sprites("courseTitle", 6);
        manager.linkNums = Sprites("linkNum", 10);
        manager.LeftRights = Sprites("LeftRight", 4);

        Transform books = Node("Books", main.transform).transform;
        // The six book buttons are built in this order and named by size and number.
        foreach (string book in new[] { "small_1", "small_2", "middle_1", "middle_2", "big_3", "big_4" }) Btn(book, books);
        Transform top = Node("TopBar", main.transform).transform;
        Btn("BtnPerson", top);
        Btn("BtnMenu", top);
        // Main's children come out as Books, TopBar, Person, Down, CoursePanel and LinkPanel. That
        // puts Person and Down at indices 2 and 3, the positions their summaries give, and adding
        // a child before them would shift both.
        Person(main.transform);
        Down(main.transform);

        manager.CoursePanel = Hidden(Node("CoursePanel", main.transform));
        Transform course = manager.CoursePanel.transform;
        manager.courseTitle = Img("courseTitle", course);
        manager.linkTitle = Hidden(Node("linkTitle", course));
        // linkShi and linkGe are images under the hidden linkTitle, so they show only once
        // linkTitle is turned on.
        manager.linkShi = Img("linkShi", manager.linkTitle.transform).gameObject;
        manager.linkGe = Img("linkGe", manager.linkTitle.transform).gameObject;
        manager.MenuMiddle = Node("MenuMiddle", course).transform;
        manager.LinkMiddle = Hidden(Node("LinkMiddle", course));
        // Three link buttons, LinkObj_1 to LinkObj_3, sit under the hidden LinkMiddle.
        for (int i = 1; i <= 3; i++) Btn("LinkObj_" + i, manager.LinkMiddle.transform);
        manager.Left = Btn("left", course);
        manager.Right = Btn("right", course);
        Btn("BtnReturn", course);
        // The course item is turned into a prefab through Runtime.Prefab, and that prefab is
        // stored on the manager.
        manager.CourseObj = Runtime.Prefab(CourseItem);

        manager.LinkPanel = Hidden(Node("LinkPanel", main.transform, typeof(LinkController)));
        // LinkPanel's children are built in the order Video, Practice, Drag, and each starts
        // hidden.
        Video(manager.LinkPanel.transform);
        Practice(manager.LinkPanel.transform);
        // Drag gets the root Canvas component, which is handed on to every draggable animal.
        Drag(manager.LinkPanel.transform, canvasObj.GetComponent<Canvas>());

        Xlz(canvas);
        Managers(canvas);
    }

    /// <summary>Child 2 of the main panel: the person centre.</summary>
    static void Person(Transform main)
    {
        // The whole person centre starts hidden, on an object with a PersonController.
        Transform person = Hidden(Node("Person", main, typeof(PersonController))).transform;
        Transform bg = Node("PersonBg", person).transform;
        Txt("Title", bg);
        Transform info = Node("Info", bg).transform;
        // Six texts all named Label are followed by six state texts named after each book; the two
        // lists line up by position.
        foreach (string label in new[] { "启蒙1", "启蒙2", "语乐创1", "语乐创2", "语乐创3", "语乐创4" }) Txt("Label", info, label);
        foreach (string state in new[] { "qd1_IsOpen", "qd2_IsOpen", "ylc1_IsOpen", "ylc2_IsOpen", "ylc3_IsOpen", "ylc4_IsOpen" }) Txt(state, info);
        Txt("MaLabel", info, "激活码");
        // The activation-code field sits one level down, under a node named Ma.
        Input("inputMa", Node("Ma", info).transform);
        Btn("BtnActive", info);
        Btn("BtnPersonReturn", bg);
        Txt("TipsLink", bg);
        Btn("Btn_xy", bg);
        Btn("Btn_zc", bg);
        Pages(person, "");
    }

    /// <summary>Child 3 of the main panel: the download panel, one slot a book.</summary>
    static void Down(Transform main)
    {
        GameObject down = Hidden(Node("Down", main, typeof(DownController)));
        DownController controller = down.GetComponent<DownController>();
        controller.kuangList = Sprites("kuang", 3);
        controller.downStateList = Sprites("downState", 2);
        controller.contentList = new List<Transform>();
        // Six slots share one layout, and contentList holds their transforms, so index i is the
        // i-th book.
        for (int i = 0; i < 6; i++)
        {
            Image slot = Img("Slot_" + i, down.transform);
            // Book names count from 1 while slot and button names count from 0, so Slot_0 holds
            // 第1册 and BtnDown_0.
            Txt("Name", slot.transform, "第" + (i + 1) + "册");
            // Each slot has four state children in a fixed order: Loading, StateImg, Percent,
            // Pending.
            Transform state = Node("State", slot.transform).transform;
            Node("Loading", state);
            Img("StateImg", state);
            Txt("Percent", state);
            Node("Pending", state);
            Btn("BtnDown_" + i, slot.transform);
            controller.contentList.Add(slot.transform);
        }
        Btn("BtnDownClose", down.transform);
    }

    /// <summary>A course item of the list, copied for each lesson.</summary>
    static GameObject CourseItem()
    {
        // The item root carries Image, Button and CourseData, and CourseData gets ten courseNum
        // sprites.
        GameObject item = Node("CourseObj", null, typeof(Image), typeof(Button), typeof(CourseData));
        item.GetComponent<CourseData>().courseNums = Sprites("courseNum", 10);
        Img("Pic", item.transform);
        Img("Bg", item.transform);
        Transform num = Node("Num", item.transform).transform;
        Img("Label", num);
        // Two digit images sit under Digits, which follows the Label image under Num.
        Transform digits = Node("Digits", num).transform;
        Img("Shi", digits);
        Img("Ge", digits);
        return item;
    }

    static void Video(Transform link)
    {
        Transform video = Hidden(Node("Video", link, typeof(VideoManager), typeof(VideoPlayer))).transform;
        Btn("BtnReturnVideo", video);
    }

    static void Practice(Transform link)
    {
        GameObject practice = Hidden(Node("Practice", link, typeof(PracticeController)));
        // An AudioSource without a clip is added next to the controller.
        practice.AddComponent<AudioSource>();
        PracticeController controller = practice.GetComponent<PracticeController>();
        Transform bg = Node("PracticeBg", practice.transform).transform;
        Img("Bg", bg);
        // GoObj starts hidden inside PracticeBg.
        Hidden(Img("GoObj", bg).gameObject);
        Transform over = Hidden(Node("GameOver", bg)).transform;
        Img("Bg", over);
        Btn("BtnReplayPra", over);
        Btn("BtnReturnPra", over);
        Transform stars = Node("Stars", over).transform;
        // Three star images under Stars in the game-over panel are all hidden at first.
        for (int i = 1; i <= 3; i++) Hidden(Img("star_" + i, stars).gameObject);
        Img("Tishi", over);
        Transform keys = Node("Keys", bg).transform;
        Transform notes = Node("Notes", bg).transform;
        controller.yfList = new List<GameObject>();
        for (int i = 1; i <= 4; i++)
        {
            // Keys and notes share x = -450 + 300·i, so i = 1 to 4 gives -150, 150, 450 and 750.
            // Keys sit at y -300, and notes sit at y 0 and start hidden.
            At(Btn("Btn_qin_" + i, keys), -450 + 300 * i, -300);
            controller.yfList.Add(Hidden(At(Img("yf_" + i, notes).gameObject, -450 + 300 * i, 0)));
        }
        Btn("BtnReturnLYL", practice.transform);
        controller.LimitTimeList = Sprites("LimitTime", 4);
        controller.tsList = Sprites("ts", 2);
        // The monkey prefab is built hidden, with an Image and MonkeyUtil.
        controller.mokeyObj = Runtime.Prefab(() => Hidden(Node("Monkey", null, typeof(Image), typeof(MonkeyUtil))));
    }

    /// <summary>
    /// These are the start positions of the six animals, in the order of the names in Drag.
    /// </summary>
    static readonly Vector3[] Homes =
    {
        new Vector3(-827, -414, 0), new Vector3(-494, -414, 0), new Vector3(-134, -414, 0),
        new Vector3(215, -414, 0), new Vector3(532, -414, 0), new Vector3(827, -414, 0),
    };

    /// <summary>
    /// These are the positions of the five pits, in the order keng_1 to keng_5.
    /// </summary>
    static readonly Vector3[] Pits =
    {
        new Vector3(-305, 210, 0), new Vector3(264, 210, 0), new Vector3(-593, -82, 0),
        new Vector3(0, -96, 0), new Vector3(595, -87, 0),
    };

    static void Drag(Transform link, Canvas canvas)
    {
        GameObject drag = Hidden(Node("Drag", link, typeof(DragController)));
        DragController controller = drag.GetComponent<DragController>();
        Transform bg = Node("DragBg", drag.transform).transform;
        Img("Bg", bg);
        Transform animals = Node("Animals", bg).transform;
        string[] names = { "panda", "jzg", "jt", "song", "xzq", "dz" };
        controller.YlList = new List<GameObject>();
        List<Sprite>[] pics = new List<Sprite>[names.Length];
        for (int i = 0; i < names.Length; i++)
        {
            // Each animal gets Image, AudioSource, CanvasGroup and the drag component, placed at
            // its home position. Its 72 sprites are named after it, for example panda_0 to
            // panda_71.
            GameObject animal = At(Node(names[i], animals, typeof(Image), typeof(AudioSource), typeof(CanvasGroup), typeof(DragByInterfaceMany)), Homes[i].x, Homes[i].y);
            controller.YlList.Add(animal);
            pics[i] = Sprites(names[i], 72);
        }
        // The six picture lists are handed over by index, so reordering the names array changes
        // which list each field gets.
        controller.pandaPics = pics[0];
        controller.jzgPics = pics[1];
        controller.jtPics = pics[2];
        controller.songPics = pics[3];
        controller.xzqPics = pics[4];
        controller.dzPics = pics[5];
        controller.YfList = new List<GameObject>();
        // Pits are built hidden and go into YfList in order.
        for (int i = 0; i < Pits.Length; i++) controller.YfList.Add(Hidden(At(Img("keng_" + (i + 1), animals).gameObject, Pits[i].x, Pits[i].y)));
        List<Transform> targets = controller.YfList.ConvertAll(pit => pit.transform);
        // The drop targets are the five pits plus Bottom_kuang at (0, -414), six transforms in
        // all.
        targets.Add(At(Img("Bottom_kuang", animals).gameObject, 0, -414).transform);
        foreach (GameObject animal in controller.YlList)
        {
            DragByInterfaceMany item = animal.GetComponent<DragByInterfaceMany>();
            // Set reaches the canvas field through reflection, private or not. Every animal gets
            // the same targets list instance.
            Set(item, "canvas", canvas);
            item.PzObjList = targets;
        }
        Btn("BtnDragReturn", drag.transform);
    }

    static void Xlz(Transform canvas)
    {
        GameObject xlz = Node("Xlz", canvas);
        // Five images are built, one per character, and each has its own sprite list: 128 sprites
        // for cat, dog and panda, and 37 for boy and girl.
        foreach (string name in new[] { "cat", "dog", "panda", "boy", "girl" }) Img(name, xlz.transform);
        ChangeXlz change = xlz.AddComponent<ChangeXlz>();
        change.catPics = Sprites("cat", 128);
        change.dogPics = Sprites("dog", 128);
        change.pandaPics = Sprites("panda", 128);
        change.boyPics = Sprites("boy", 37);
        change.girlPics = Sprites("girl", 37);
    }

    static void Managers(Transform canvas)
    {
        // Both managers share one object, but their panels LoadProgress and ResDownPanel are
        // separate hidden children of the canvas.
        GameObject managers = Node("Managers", canvas, typeof(CourseManager), typeof(ResUpdateManager));
        CourseManager course = managers.GetComponent<CourseManager>();
        course.loadProgress = Hidden(Node("LoadProgress", canvas));
        course.sliderBar = Node("sliderBar", course.loadProgress.transform, typeof(Slider)).GetComponent<Slider>();
        course.txt = Txt("txt", course.loadProgress.transform);
        ResUpdateManager res = managers.GetComponent<ResUpdateManager>();
        res.downPanel = Hidden(Node("ResDownPanel", canvas));
        res.downSlider = Node("downSlider", res.downPanel.transform, typeof(Slider)).GetComponent<Slider>();
        res.txt = Txt("txt", res.downPanel.transform);
        res.sliderNum = Txt("sliderNum", res.downPanel.transform);
    }

    #endregion

    #region prefabs

    static GameObject BuildTipsSys()
    {
        // The TipsSys root has no parent. Its buttons follow the text as children of TipsBg.
        GameObject tips = Node("TipsSys", null, typeof(TipsSysManager));
        Transform bg = Node("TipsBg", tips.transform).transform;
        Txt("TipsText", bg);
        Btn("BtnCancel", bg);
        Btn("BtnOk", bg);
        Btn("BtnCopy", bg);
        Btn("BtnClose", bg);
        return tips;
    }

    #endregion
}
