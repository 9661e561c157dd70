/*
 * Runs a course menu for six books, A to F, routing every child Button's click by GameObject name.
 * A book opens only when its ExpiredUtils state is 1, and the open book's resources from
 * CourseManager are then listed eight per page with left and right paging. clickTypeIndex,
 * clickClassIndex and clickHjIndex are inherited from BaseController. clickTypeIndex picks the
 * sprite list and title for every later listing, and clickClassIndex decides whether Return leaves
 * a lesson view or the whole panel. Link items open LinkPanel through LinkController.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// 课程类型管理
/// A:全动物启蒙1
/// B:全动物启蒙2
/// C:疫苗教材1
/// D:疫苗教材2
/// E:疫苗教材3
/// F:疫苗教材4
/// </summary>
public class ClassTypeManager : BaseController
{
    #region 字段
    private AudioSource audioSource;
    private bool IsPlaying;
    /// <summary>
    /// Zero-based page shown by ShowClassList; OnReturn sets it back to 0 when the course panel
    /// closes.
    /// </summary>
    public int pageIndex = 0;
    /// <summary>
    /// Set by each ShowClassList from the resource count and bounds right paging; it is 0 until a
    /// list is shown.
    /// </summary>
    private int pageCount = 0;

    public List<Sprite> qd1SpriteList;//全动物启蒙1
    public List<Sprite> qd2SpriteList;//全动物启蒙2

    public List<Sprite> ylc1SpriteList;//疫苗教材1
    public List<Sprite> ylc2SpriteList;//疫苗教材2
    public List<Sprite> ylc3SpriteList;//疫苗教材3
    public List<Sprite> ylc4SpriteList;//疫苗教材4

    public List<Sprite> courseTitleSpirtes;//课堂标题图片组
    public Image courseTitle;//课堂标题

    public GameObject linkTitle;//链接标题
    public GameObject linkShi;//链接-十
    public GameObject linkGe;//链接-个
    public List<Sprite> linkNums;//链接数字组

    private GameObject personObj;
    private GameObject downObj;
    #endregion

    /// <summary>
    /// Set in Awake, so ClassInstance is null before that.
    /// </summary>
    private static ClassTypeManager classinstance;

    public GameObject CoursePanel;
    public Transform MenuMiddle;
    public GameObject CourseObj;

    public GameObject Left;
    public GameObject Right;
    public List<Sprite> LeftRights;

    public GameObject LinkPanel;
    public GameObject LinkMiddle;

    public static ClassTypeManager ClassInstance
    {
        get
        {
            return ClassTypeManager.classinstance;
        }
    }

    /// <summary>
    /// Listens on every Button below this object, inactive ones included, so buttons shown later
    /// need no separate setup. Children 2 and 3 are taken as the person and menu objects, so the
    /// hierarchy must keep that order.
    /// </summary>
    void Awake()
    {
        classinstance = this;
        ExpiredUtils.InitData();
        Button[] allBtns = transform.GetComponentsInChildren<Button>(true);
        foreach (Button btnItem in allBtns)
        {
            EventTriggerListener.Get(btnItem.gameObject).onClick = OnBtnsClick;
        }

        audioSource = GetComponent<AudioSource>();
        personObj = transform.GetChild(2).gameObject;
        downObj = transform.GetChild(3).gameObject;

        personObj.SetActive(false);
    }

    /// <summary>
    /// IsPlaying starts false, so this toggle starts playback.
    /// </summary>
    void Start()
    {
        IsPlayMusic();
    }
    /// <summary>
    /// 初始化数据
    /// </summary>
    private void InitData()
    {
        IsPlaying = false;
        pageIndex = 1;
        pageCount = 0;
    }
    #region Btns
    private void OnBtnsClick(GameObject gameObj)
    {
        switch (gameObj.name)
        {
            case "small_1":
                OnClickType("A");
                break;
            case "small_2":
                OnClickType("B");
                break;
            case "middle_1":
                OnClickType("C");
                break;
            case "middle_2":
                OnClickType("D");
                break;
            case "big_3":
                OnClickType("E");
                break;
            case "big_4":
                OnClickType("F");
                break;
            case "BtnReturn":
                OnReturn();
                break;
            case "left":
                OnLeftRight(true);
                break;
            case "right":
                OnLeftRight(false);
                break;
            case "BtnPerson":
                ShowPerson();
                break;
            case "BtnMenu"://菜单
                ShowMenu();
                break;
            default:
                // Only names containing "LinkObj" act here, and the text after the last underscore
                // becomes clickHjIndex; for example, "LinkObj_3" gives "3". Music pauses before
                // LinkPanel opens, and any other name is ignored.
                string objname = gameObj.name;
                if (objname.IndexOf("LinkObj") > -1)
                {
                    clickHjIndex = objname.Substring(objname.LastIndexOf("_") + 1);
                    OnPauseMusic();
                    LinkPanel.SetActive(true);
                    LinkController.Instance.InitData(clickHjIndex);
                }
                break;
        }
    }
    /// <summary>
    /// 进入个人中心
    /// </summary>
    private void ShowPerson()
    {
        personObj.SetActive(true);
    }
    /// <summary>
    /// 进入菜单
    /// </summary>
    private void ShowMenu()
    {
        downObj.SetActive(true);
    }
    /// <summary>
    /// 播放音乐
    /// </summary>
    private void IsPlayMusic()
    {
        // Toggles between pause and play; IsPlaying tracks the state instead of asking the
        // AudioSource.
        if (IsPlaying)
        {
            IsPlaying = false;
            audioSource.Pause();
        }
        else
        {
            IsPlaying = true;
            audioSource.Play();
        }
    }
    /// <summary>
    /// 暂停音乐
    /// </summary>
    private void OnPauseMusic()
    {
        // Unlike IsPlayMusic, it never starts playback.
        if (IsPlaying)
        {
            IsPlaying = false;
            audioSource.Pause();
        }
    }
    private void OnClickType(string _abType)
    {
        // Stored before the open check, so the chosen letter stays in clickTypeIndex even when the
        // book is refused; a letter outside A to F does nothing further.
        clickTypeIndex = _abType;
        switch (clickTypeIndex)
        {
            case "A":
                //A:全动物启蒙1
                toJoinTishi(ExpiredUtils.isOpenQd1);
                break;
            case "B":
                //B:全动物启蒙2
                toJoinTishi(ExpiredUtils.isOpenQd2);
                break;
            case "C":
                //C:疫苗教材1
                toJoinTishi(ExpiredUtils.isOpenYlc1);
                break;
            case "D":
                //D:疫苗教材2
                toJoinTishi(ExpiredUtils.isOpenYlc2);
                break;
            case "E":
                //E:疫苗教材3
                toJoinTishi(ExpiredUtils.isOpenYlc3);
                break;
            case "F":
                //F:疫苗教材4
                toJoinTishi(ExpiredUtils.isOpenYlc4);
                break;
        }
    }
    private void toJoinTishi(int OpenState)
    {
        // States 0 and 2 only show a toast, 1 opens the list, and any other state does nothing.
        if (OpenState == 0)
        {
            PublicUtils.ShowAndroidToastMessage("该册未激活,请到个人中心激活!");
        }
        else if (OpenState == 1)
        {
            ShowClassList();
        }
        else if (OpenState == 2)
        {
            PublicUtils.ShowAndroidToastMessage("该册已过期,请到个人中心激活!");
        }
    }
    #endregion
    #region Course
    public void ShowClassList()
    {
        // Old items are cleared before the resource check, so on an empty book the previous page's
        // items are already gone when it returns.
        DestroyCourse();
        ChangeTypeTitle();
        List<FileEntity> resList = CourseManager.Instance.ScanResListByABType(clickTypeIndex);
        if (resList == null || resList.Count <= 0)
        {
            PublicUtils.ShowTipsSys("该册暂无资源，请先更新资源！",1);
            return;
        }

        if (resList != null && resList.Count > 0)
        {
            int allSize = resList.Count;
            // Ceiling division: with 17 resources, 17 % 8 is 1, so 17 / 8 + 1 gives 3 pages.
            pageCount = allSize % 8 == 0 ? allSize / 8 : allSize / 8 + 1;
            // The page covers indexes from pageIndex*8 up to, but not including, the smaller of
            // (pageIndex+1)*8 and the count; page 2 of 17 shows only index 16.
            int maxIndex = (pageIndex + 1) * 8;
            if (maxIndex>allSize)
            {
                maxIndex = allSize;
            }
            for (int i = pageIndex*8; i < maxIndex; i++)
            {
                // i is the resource's position in resList and also indexes the book's sprite list,
                // so that list must follow the same order and hold at least as many entries.
                LoadData(i, resList[i].RES_ORDER, resList[i].IS_GAME);
            }
        }
        ChangeLeftRightPic();
        MenuMiddle.gameObject.SetActive(true);
        CoursePanel.SetActive(true);
        LinkMiddle.SetActive(false);
    }

    /// <summary>
    /// 显示列表
    /// </summary>
    private void LoadData(int i,int _order, int _isExists)
    {
        // Each item is parented under MenuMiddle and moved last, so items appear in the order
        // LoadData is called; if clickTypeIndex is none of A to F, the item is created but
        // InitData is never called.
        GameObject courseItem = Instantiate(CourseObj, MenuMiddle);
        CourseData courseData = courseItem.GetComponent<CourseData>();
        if (clickTypeIndex == "A")
        {
            courseData.InitData(_order, qd1SpriteList[i], _isExists);
        }
        else if (clickTypeIndex == "B")
        {
            courseData.InitData(_order, qd2SpriteList[i], _isExists);
        }
        else if (clickTypeIndex == "C")
        {
            courseData.InitData(_order, ylc1SpriteList[i], _isExists);
        }
        else if (clickTypeIndex == "D")
        {
            courseData.InitData(_order, ylc2SpriteList[i], _isExists);
        }
        else if (clickTypeIndex == "E")
        {
            courseData.InitData(_order, ylc3SpriteList[i], _isExists);
        }
        else if (clickTypeIndex == "F")
        {
            courseData.InitData(_order, ylc4SpriteList[i], _isExists);
        }
        courseItem.name = "Course_" + _order;
        courseItem.transform.SetAsLastSibling();
    }
    private void ChangeTypeTitle()
    {
        // Shows the book title and hides the lesson title; courseTitleSpirtes entries 0 to 5
        // follow A to F.
        courseTitle.gameObject.SetActive(true);
        linkTitle.SetActive(false);
        if (clickTypeIndex == "A")
        {
            courseTitle.sprite = courseTitleSpirtes[0];
        }
        else if (clickTypeIndex == "B")
        {
            courseTitle.sprite = courseTitleSpirtes[1];
        }
        else if (clickTypeIndex == "C")
        {
            courseTitle.sprite = courseTitleSpirtes[2];
        }
        else if (clickTypeIndex == "D")
        {
            courseTitle.sprite = courseTitleSpirtes[3];
        }
        else if (clickTypeIndex == "E")
        {
            courseTitle.sprite = courseTitleSpirtes[4];
        }
        else if (clickTypeIndex == "F")
        {
            courseTitle.sprite = courseTitleSpirtes[5];
        }
    }
    private void OnReturn()
    {
        // Return works on two levels. From a lesson view, marked by clickClassIndex other than
        // "0", it goes back to the course list with its arrows and title. From the list itself, it
        // destroys the items, closes the panel and puts pageIndex back at 0.
        if (clickClassIndex != "0")
        {
            clickClassIndex = "0";
            MenuMiddle.gameObject.SetActive(true);
            LinkMiddle.SetActive(false);
            ChangeLeftRightPic();
            courseTitle.gameObject.SetActive(true);
            linkTitle.SetActive(false);
        }
        else
        {
            pageIndex = 0;
            DestroyCourse();
            CoursePanel.SetActive(false);
        }
    }

    /// <summary>
    /// 销毁课堂
    /// </summary>
    private void DestroyCourse()
    {
        // Runs before new items are instantiated, so only the previous page's children go; Unity's
        // Destroy takes effect at the end of the frame, which lets the foreach walk the children
        // while removing them.
        if (MenuMiddle != null)
        {
            foreach (Transform item in MenuMiddle)
            {
                Destroy(item.gameObject);
            }
        }
    }
    /// <summary>
    /// 翻页
    /// </summary>
    /// <param name="isLeft"></param>
    private void OnLeftRight(bool isLeft)
    {
        if (isLeft)
        {
            // Clicks beyond the first or last page do nothing; otherwise the list is rebuilt for
            // the new page.
            if (pageIndex > 0)
            {
                pageIndex--;
                ShowClassList();
            }
        }
        else
        {
            if (pageIndex < pageCount-1)
            {
                pageIndex++;
                ShowClassList();
            }
        }
    }
    /// <summary>
    /// 改变页面按钮背景图片显示
    /// </summary>
    private void ChangeLeftRightPic()
    {
        // One page or none hides both arrows. Otherwise the left arrow takes LeftRights[0] on the
        // first page and [1] after it, and the right arrow takes [3] until the last page, where it
        // takes [2]. With two pages, page 0 uses the first branch and page 1 the last.
        if (pageCount <= 1)
        {
            Left.SetActive(false);
            Right.SetActive(false);
        }
        else
        {
            if (pageIndex==0)
            {
                Left.GetComponent<Image>().sprite = LeftRights[0];
                Right.GetComponent<Image>().sprite = LeftRights[3];
            }
            else if (pageIndex>0&&pageIndex< pageCount - 1)
            {
                Left.GetComponent<Image>().sprite = LeftRights[1];
                Right.GetComponent<Image>().sprite = LeftRights[3];
            }
            else if (pageIndex == pageCount-1)
            {
                Left.GetComponent<Image>().sprite = LeftRights[1];
                Right.GetComponent<Image>().sprite = LeftRights[2];
            }
            Left.SetActive(true);
            Right.SetActive(true);
        }
    }
    #endregion
    #region Link
    public void ShowLink()
    {
        // Hides the paging arrows and the course list so only the lesson view remains, while
        // ChangeLinkTitle swaps the titles.
        ChangeLinkTitle();
        Left.SetActive(false);
        Right.SetActive(false);
        MenuMiddle.gameObject.SetActive(false);
        LinkMiddle.SetActive(true);
    }
    /// <summary>
    /// 显示课时
    /// </summary>
    private void ChangeLinkTitle()
    {
        // clickClassIndex is parsed as a number, so it must hold digits; an empty value skips the
        // digits but still swaps the titles.
        if (clickClassIndex != "")
        {
            int clickClass = int.Parse(clickClassIndex);
            if (clickClass < 10)
            {
                linkShi.SetActive(false);
                linkGe.GetComponent<Image>().sprite = linkNums[clickClass];
            }
            else
            {
                // For 12, clickShi is 1 and clickGe is 2; values up to 99 keep both indices within
                // 0 to 9, so linkNums needs ten sprites.
                linkShi.SetActive(true);
                int clickShi = clickClass / 10;
                int clickGe = clickClass % 10;
                linkShi.GetComponent<Image>().sprite = linkNums[clickShi];
                linkGe.GetComponent<Image>().sprite = linkNums[clickGe];
            }
        }
        courseTitle.gameObject.SetActive(false);
        linkTitle.SetActive(true);
    }
    #endregion
}
