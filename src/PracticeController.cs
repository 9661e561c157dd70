/*
 * Runs a timed tapping exercise, with notes parsed from the "lx" text asset and music from the
 * "lx" clip. A countdown coroutine starts the music. PanTime then flashes each note's key as its
 * time arrives, while OnClickYF scores taps that fall near a current note. Once playback reaches
 * the clip's end, OnPlayEnd turns the share of scored notes into one to three stars.
 */
using Assets.Script.Utils;
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PracticeController : MonoBehaviour
{
    private AudioSource audioSource;
    private LXEntity lxEntity;
    private List<ConfigEntity> configList;
    public List<Sprite> LimitTimeList;
    private Transform GoObj;
    public List<GameObject> yfList;
    private bool isStart;
    private GameObject gameOverObj;
    /// <summary>
    /// 1-based key of the last tap; ShowCon reads it 0.1 s later to hide that key's highlight.
    /// </summary>
    private int curIndex=-1;
    /// <summary>
    /// Chart index of the next note to flash; isAddYF clamps it at Total - 1.
    /// </summary>
    private int curYfIndex;
    private int trueCount = 0;
    private int Total = 0;
    private Image Tishi;
    private Transform starObj;
    public List<Sprite> tsList;
    /// <summary>
    /// zxList holds note indices already flashed; trueList holds indices already scored.
    /// </summary>
    private List<int> zxList;
    private List<int> trueList;
    public GameObject  mokeyObj;
    int key = 0;

    private void Awake()
    {
        Button[] objButtons = transform.GetComponentsInChildren<Button>(true);
        foreach (Button obj in objButtons)
        {
            EventTriggerListener.Get(obj.gameObject).onClick = OnBtnsClick;
        }

        audioSource = transform.GetComponent<AudioSource>();
        lxEntity = null;
        configList = null;

        isStart = false;
        GoObj = transform.GetChild(0).GetChild(1);
        gameOverObj = transform.GetChild(0).GetChild(2).gameObject;
        Tishi = transform.GetChild(0).GetChild(2).GetChild(4).GetComponent<Image>();
        starObj = transform.GetChild(0).GetChild(2).GetChild(3);

        curIndex = -1;
        curYfIndex = 0;
        trueCount = 0;
        key = 0;
        zxList = new List<int>();
        trueList = new List<int>();
    }

    /// <summary>
    /// Runs on every show, so the chart is parsed again each time; if parsing returns null,
    /// configList and Total keep their previous values.
    /// </summary>
    private void OnEnable()
    {
        audioSource.clip = CourseManager.Instance.AudioMembers["lx"];
        var t = CourseManager.Instance.TextMembers["lx"].text;
        lxEntity = PublicUtils.GetLxEntity(t);
        if (lxEntity != null)
        {
            configList = lxEntity._configs;
            Total = configList.Count;
        }
        InitData();
        StartCountDown();
    }

    void Start()
    {
    }
    private void Update()
    {
        if (isStart)
        {
            PanTime();
            if (audioSource.time >= audioSource.clip.length)
            {
                OnPlayEnd();
            }
        }
    }

    /// <summary>
    /// Clears all progress and pauses the music, so every start begins at note 0 with nothing
    /// scored.
    /// </summary>
    private void InitData()
    {
        isStart = false;
        GoObj.gameObject.SetActive(false);
        gameOverObj.SetActive(false);



        curIndex = -1;
        curYfIndex = 0;
        trueCount = 0;
        key = 0;
        zxList.Clear();
        trueList.Clear();
        foreach (GameObject yf in yfList)
        {
            yf.SetActive(false);
        }
        if (audioSource != null && audioSource.clip != null)
        {
            if (audioSource.isPlaying)
            {
                audioSource.Pause();
            }
        }
    }
    private void OnPlayMusic()
    {
        audioSource.time = 0;
        audioSource.Play();
        isStart = true;
    }

    private void OnPlayEnd()
    {

        starObj.GetChild(0).gameObject.SetActive(false);
        starObj.GetChild(1).gameObject.SetActive(false);
        starObj.GetChild(2).gameObject.SetActive(false);
        // With Total 10: 3 hits give 0.3 and one star, 5 give 0.5 and two stars, and 7 give 0.7,
        // three stars and the second tsList sprite.
        float  accuracy = ((float)trueCount / Total);
        if (accuracy <= 0.3f)
        {
            Tishi.sprite = tsList[0];
            starObj.GetChild(0).gameObject.SetActive(true);
        }
        else if (accuracy >= 0.3f && accuracy <= 0.6f)
        {
            Tishi.sprite = tsList[0];
            starObj.GetChild(0).gameObject.SetActive(true);
            starObj.GetChild(1).gameObject.SetActive(true);
        }
        else
        {
            Tishi.sprite = tsList[1];
            starObj.GetChild(0).gameObject.SetActive(true);
            starObj.GetChild(1).gameObject.SetActive(true);
            starObj.GetChild(2).gameObject.SetActive(true);
        }
        gameOverObj.SetActive(true);
        audioSource.Pause();

    }

    private void OnBtnsClick(GameObject gameObj)
    {
        switch (gameObj.name)
        {
            case "BtnReturnLYL":
                {
                    HideUI();
                }
                break;
            case "BtnReplayPra":
                {
                    ReplayGame();
                }
                break;
            case "BtnReturnPra":
                {
                    HideUI();
                }
                break;
            default:
                // Key buttons carry a Btn_qin_ prefix, and the number after the last underscore is
                // the 1-based key, so Btn_qin_3 lights yfList[2] and scores against key 3.
                string name = gameObj.name;
                if (name.IndexOf("Btn_qin_") > -1)
                {
                    string index = name.Substring(name.LastIndexOf("_") + 1);
                    OnClickYF(int.Parse(index));
                }
                break;
        }
    }

    public void StartCountDown()
    {
        StartCoroutine("DisplayCountdown");
    }
    /// <summary>
    /// Shows countdown sprites 0 to 3 at 0.5, 1.5, 2.5 and 3.5 s, hides the image at 5 s and then
    /// starts the music.
    /// </summary>
    protected IEnumerator DisplayCountdown()
    {
        yield return new WaitForSeconds(0.5f);
        GoObj.gameObject.SetActive(true);
        GoObj.GetComponent<Image>().sprite = LimitTimeList[0];

        yield return new WaitForSeconds(1);
        GoObj.GetComponent<Image>().sprite = LimitTimeList[1];

        yield return new WaitForSeconds(1);
        GoObj.GetComponent<Image>().sprite = LimitTimeList[2];

        yield return new WaitForSeconds(1);
        GoObj.GetComponent<Image>().sprite = LimitTimeList[3];

        yield return new WaitForSeconds(1.5f);
        GoObj.gameObject.SetActive(false);
        // 播放音乐
        OnPlayMusic();
    }

    private void HideUI()
    {
        InitData();
        gameObject.SetActive(false);
        LinkController.Instance.OnBtnReturn();
    }

    private void ReplayGame()
    {
        InitData();
        StartCountDown();
    }


    /// <summary>
    /// Out-of-range keys throw inside the try and are logged together with both indices.
    /// </summary>
    private void OnClickYF(int _index)
    {
        try
        {
            curIndex = _index;
            yfList[curIndex - 1].SetActive(true);
            // The note before the current one is still in play until its window closes; each note scores once.
            for (int i = curYfIndex; i >= 0 && i >= curYfIndex - 1; i--)
            {
                if (configList[i]._key == curIndex && !trueList.Contains(i))
                {
                    // For a note at 10.0 s, taps from 9.5 to 11.0 s count; a tap at 11.2 s does
                    // not.
                    if (configList[i]._time - 0.5f <= audioSource.time && audioSource.time <= configList[i]._time + 1)
                    {
                        trueList.Add(i);
                        trueCount++;
                        addMonkey();
                        break;
                    }
                }
            }
            Invoke("ShowCon", 0.1f);
        }
        catch (Exception ex)
        {
            Debug.Log("点击音符出错:" + ex.Message + ";curIndex=" + curIndex + ";curYfIndex=" + curYfIndex);
        }
    }

    private void ShowCon()
    {
        yfList[curIndex - 1].SetActive(false);
    }

    /// <summary>
    /// 按设定得时间，让对应的音符移动
    /// </summary>
    private void PanTime()
    {


        // With an empty chart (Total 0), index 0 is greater than -1, so nothing runs.
        if (curYfIndex > Total - 1)
            return;

        // This stays true every frame until isAddYF advances 0.15 s later; zxList stops the flash
        // from repeating in those frames.
        if (configList[curYfIndex]._time <= audioSource.time)
        {
            if (zxList.Contains(curYfIndex))
            {
                return;
            }
            else
            {
                zxList.Add(curYfIndex);
            }
            key = configList[curYfIndex]._key;


            // The key shows for 0.1 s and the index advances 0.05 s later, so flashes do not
            // overlap and key still belongs to this note when isShowHide reads it.
            yfList[key - 1].SetActive(true);
            Invoke("isShowHide", 0.1f);
            Invoke("isAddYF", 0.15f);
        }


    }
    void isShowHide()
    {
        yfList[key - 1].SetActive(false);
    }
    void isAddYF()
    {
        curYfIndex++;
        // At the last note the index stays at Total - 1; because that index is already in zxList,
        // PanTime does nothing further.
        if (curYfIndex >= Total)
        {
            curYfIndex = Total - 1;
        }
    }

    /// <summary>
    /// Spawns a copy of mokeyObj under the same parent as the tapped key's object and starts it
    /// from that object's local position.
    /// </summary>
    private void addMonkey()
    {
        try
        {
            Transform parentObj = yfList[curIndex - 1].transform.parent;
            Transform yfObj = yfList[curIndex - 1].transform;
            var moObj = GameObject.Instantiate(mokeyObj, parentObj);
            var monk = moObj.GetComponent<MonkeyUtil>();
            monk.InitData(yfObj.localPosition);
            moObj.SetActive(true);
        }
        catch (Exception ex)
        {
            Debug.Log("addMonkey is error:" + ex);
        }
    }
}
