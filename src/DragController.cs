/*
 * Runs a drag-to-slot music screen where six animated pieces, each with its own Image and
 * AudioSource, are dragged onto slots. A piece that lands in a free slot unmutes its track. All
 * six clips start together and muted when the panel is enabled, so unmuting one only reveals its
 * layer in step with the rest. IsEnterShow picks the outcome of a drop from the target's name and
 * active state, frees the slot the piece left through initPosition, and sends rejected pieces home
 * through TzMute. Enabling or disabling the panel puts every piece back on the bottom row.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DragController : MonoBehaviour
{
    /// <summary>
    /// Frame counters for the six sprite animations; FixedUpdate advances each by one and wraps it
    /// to 0 after 71.
    /// </summary>
    private int pandaIndex;
    private int jzgIndex;
    private int jtIndex;
    private int songIndex;
    private int xzqIndex;
    private int dzIndex;
    /// <summary>
    /// Found by child order in Awake; each piece's AudioSource sits on the same GameObject as its
    /// Image.
    /// </summary>
    private Image panda;
    private Image jzg;
    private Image jt;
    private Image song;
    private Image xzq;
    private Image dz;

    private AudioSource pandaAudio;
    private AudioSource jzgAudio;
    private AudioSource jtAudio;
    private AudioSource songAudio;
    private AudioSource xzqAudio;
    private AudioSource dzAudio;

    /// <summary>
    /// FixedUpdate reads indices 0 to 71 of each list, so every list needs at least 72 sprites.
    /// </summary>
    public List<Sprite> pandaPics;
    public List<Sprite> jzgPics;
    public List<Sprite> jtPics;
    public List<Sprite> songPics;
    public List<Sprite> xzqPics;
    public List<Sprite> dzPics;
    /// <summary>
    /// YlList holds the six pieces whose home positions OnReturnInit restores; YfList entries are
    /// hidden on reset and by initPosition when a piece leaves a matching slot position.
    /// </summary>
    public List<GameObject> YlList;
    public List<GameObject> YfList;
    private static DragController instance;

    public static DragController Instance
    {
        get
        {
            return instance;
        }
    }

    void Awake()
    {
        instance = this;
        pandaIndex = 0;
        jzgIndex = 0;
        jtIndex = 0;
        songIndex = 0;
        xzqIndex = 0;
        dzIndex = 0;

        // Children 0 to 5 of child(0).child(1) must be, in order, the panda, jzg, jt, song, xzq
        // and dz pieces; reordering them swaps sprites and clips between pieces.
        panda = transform.GetChild(0).GetChild(1).GetChild(0).GetComponent<Image>();
        pandaAudio = panda.transform.GetComponent<AudioSource>();

        jzg = transform.GetChild(0).GetChild(1).GetChild(1).GetComponent<Image>();
        jzgAudio = jzg.transform.GetComponent<AudioSource>();

        jt = transform.GetChild(0).GetChild(1).GetChild(2).GetComponent<Image>();
        jtAudio = jt.transform.GetComponent<AudioSource>();

        song = transform.GetChild(0).GetChild(1).GetChild(3).GetComponent<Image>();
        songAudio = song.transform.GetComponent<AudioSource>();

        xzq = transform.GetChild(0).GetChild(1).GetChild(4).GetComponent<Image>();
        xzqAudio = xzq.transform.GetComponent<AudioSource>();

        dz = transform.GetChild(0).GetChild(1).GetChild(5).GetComponent<Image>();
        dzAudio = dz.transform.GetComponent<AudioSource>();


        // Passing true includes inactive buttons, so buttons hidden at startup still get the click
        // handler.
        Button[] objButtons = transform.GetComponentsInChildren<Button>(true);
        foreach (Button obj in objButtons)
        {
            EventTriggerListener.Get(obj.gameObject).onClick = OnBtnsClick;
        }

    }
    /// <summary>
    /// Positions are reset before playback starts, so each piece begins on the bottom row with its
    /// track muted.
    /// </summary>
    void OnEnable()
    {
        OnReturnInit();
        OnPlayMusic();
    }
    private void OnReturnInit()
    {
        // Home row at y -414, x from -827 to 827; TzMute and the Bottom_kuang branch of
        // IsEnterShow send pieces back to these same coordinates.
        YlList[0].transform.localPosition = new Vector3(-827, -414, 0);
        YlList[1].transform.localPosition = new Vector3(-494, -414, 0);
        YlList[2].transform.localPosition = new Vector3(-134, -414, 0);
        YlList[3].transform.localPosition = new Vector3(215, -414, 0);
        YlList[4].transform.localPosition = new Vector3(532, -414, 0);
        YlList[5].transform.localPosition = new Vector3(827, -414, 0);
        foreach (GameObject yl in YfList)
        {
            yl.SetActive(false);
        }
    }
    void OnDisable()
    {
        OnReturnInit();

    }

    /// <summary>
    /// Each physics step shows the next frame of every animation, so the cycle length depends on
    /// the fixed timestep. Trace: at index 71 frame 71 shows; the next step increments to 72, the
    /// check resets it to 0, and frame 0 shows.
    /// </summary>
    private void FixedUpdate()
    {
        pandaIndex++;
        jzgIndex++;
        jtIndex++;
        songIndex++;
        xzqIndex++;
        dzIndex++;


        if (pandaIndex > 71)
        {
            pandaIndex = 0;
        }
        panda.sprite = pandaPics[pandaIndex];

        if (jzgIndex > 71)
        {
            jzgIndex = 0;
        }
        jzg.sprite = jzgPics[jzgIndex];

        if (jtIndex > 71)
        {
            jtIndex = 0;
        }
        jt.sprite = jtPics[jtIndex];

        if (songIndex > 71)
        {
            songIndex = 0;
        }
        song.sprite = songPics[songIndex];

        if (xzqIndex > 71)
        {
            xzqIndex = 0;
        }
        xzq.sprite = xzqPics[xzqIndex];

        if (dzIndex > 71)
        {
            dzIndex = 0;
        }
        dz.sprite = dzPics[dzIndex];
    }


    private void OnBtnsClick(GameObject gameObj)
    {
        switch (gameObj.name)
        {
            // Hiding this panel triggers OnDisable's reset; LinkController then hides the section
            // container and clears its current section.
            case "BtnDragReturn":
                {
                    gameObject.SetActive(false);
                    LinkController.Instance.OnBtnReturn();
                }
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// tzObj is the dropped piece, pzObj the object it landed on, and iniPosition2 the position the
    /// piece started from. Every branch frees that starting slot through initPosition.
    /// </summary>
    public  void IsEnterShow(GameObject tzObj,GameObject pzObj,Vector3 iniPosition,Vector3 iniPosition2)
    {
        // An active slot is already taken, so the piece goes home muted.
        if (pzObj.activeInHierarchy && pzObj.name.Contains("keng_"))
        {
            TzMute(tzObj);
            initPosition(iniPosition2);
        }
        else if (pzObj.name.Contains("keng_"))
        {
            // Free slot: the old slot is released, this one is marked taken by activating it, the
            // piece snaps onto it and its track is unmuted.
            initPosition(iniPosition2);
            pzObj.SetActive(true);
            tzObj.transform.localPosition = pzObj.transform.localPosition;
            switch (tzObj.name)
            {
                case "panda":
                    pandaAudio.mute = false;
                    break;
                case "jzg":
                    jzgAudio.mute = false;
                    break;
                case "jt":
                    jtAudio.mute = false;
                    break;
                case "song":
                    songAudio.mute = false;
                    break;
                case "xzq":
                    xzqAudio.mute = false;
                    break;
                case "dz":
                    dzAudio.mute = false;
                    break;
            }
        }
        else if (pzObj.name.Contains("Bottom_kuang"))
        {
            initPosition(iniPosition2);
            // Dropped on the bottom bar: muted and returned home, the same result as TzMute.
            switch (tzObj.name)
            {
                case "panda":
                    pandaAudio.mute = true;
                    tzObj.transform.localPosition = new Vector3(-827, -414, 0);
                    break;
                case "jzg":
                    jzgAudio.mute = true;
                    tzObj.transform.localPosition = new Vector3(-494, -414, 0);
                    break;
                case "jt":
                    jtAudio.mute = true;
                    tzObj.transform.localPosition = new Vector3(-134, -414, 0);
                    break;
                case "song":
                    songAudio.mute = true;
                    tzObj.transform.localPosition = new Vector3(215, -414, 0);
                    break;
                case "xzq":
                    xzqAudio.mute = true;
                    tzObj.transform.localPosition = new Vector3(532, -414, 0);
                    break;
                case "dz":
                    dzAudio.mute = true;
                    tzObj.transform.localPosition = new Vector3(827, -414, 0);
                    break;
            }
        }
        else
        {
            // Any other target counts as a miss.
            initPosition(iniPosition2);
            TzMute(tzObj);
        }
    }

    /// <summary>
    /// Compares the start position with five slot coordinates and hides the matching YfList entry.
    /// Unity's Vector3 == compares approximately, so small float error still matches. A bottom-row
    /// position such as (-827, -414, 0) matches none and hides nothing.
    /// </summary>
    public void initPosition(Vector3 iniPosition2)
    {
        if (iniPosition2 == new Vector3(-305, 210, 0))
        {
            YfList[0].SetActive(false);
        }
        else if (iniPosition2 == new Vector3(264, 210, 0))
        {
            YfList[1].SetActive(false);
        }
        else if (iniPosition2 == new Vector3(-593, -82, 0))
        {
            YfList[2].SetActive(false);
        }
        else if (iniPosition2 == new Vector3(0, -96, 0))
        {
            YfList[3].SetActive(false);
        }
        else if (iniPosition2 == new Vector3(595, -87, 0))
        {
            YfList[4].SetActive(false);
        }
    }

    /// <summary>
    /// A name outside the six cases leaves everything unchanged.
    /// </summary>
    public void TzMute(GameObject tzObj)
    {
        switch (tzObj.name)
        {
            case "panda":
                pandaAudio.mute = true;
                tzObj.transform.localPosition = new Vector3(-827, -414, 0);
                break;
            case "jzg":
                jzgAudio.mute = true;
                tzObj.transform.localPosition = new Vector3(-494, -414, 0);
                break;
            case "jt":
                jtAudio.mute = true;
                tzObj.transform.localPosition = new Vector3(-134, -414, 0);
                break;
            case "song":
                songAudio.mute = true;
                tzObj.transform.localPosition = new Vector3(215, -414, 0);
                break;
            case "xzq":
                xzqAudio.mute = true;
                tzObj.transform.localPosition = new Vector3(532, -414, 0);
                break;
            case "dz":
                dzAudio.mute = true;
                tzObj.transform.localPosition = new Vector3(827, -414, 0);
                break;
        }
    }
    /// <summary>
    /// Pauses existing playback, then gives each source its clip from CourseManager under keys
    /// drag_1 to drag_6, mutes it, rewinds it to 0 and plays it. Starting all six in one call keeps
    /// them aligned, so unmuting later only changes what is heard.
    /// </summary>
    public void OnPlayMusic()
    {
        InitMusic();

        pandaAudio.clip = CourseManager.Instance.AudioMembers["drag_1"];
        pandaAudio.mute = true;
        pandaAudio.time = 0;
        pandaAudio.Play();

        jzgAudio.clip = CourseManager.Instance.AudioMembers["drag_2"];
        jzgAudio.mute = true;
        jzgAudio.time = 0;
        jzgAudio.Play();

        jtAudio.clip = CourseManager.Instance.AudioMembers["drag_3"];
        jtAudio.mute = true;
        jtAudio.time = 0;
        jtAudio.Play();

        songAudio.clip = CourseManager.Instance.AudioMembers["drag_4"];
        songAudio.mute = true;
        songAudio.time = 0;
        songAudio.Play();

        xzqAudio.clip = CourseManager.Instance.AudioMembers["drag_5"];
        xzqAudio.mute = true;
        xzqAudio.time = 0;
        xzqAudio.Play();

        dzAudio.clip = CourseManager.Instance.AudioMembers["drag_6"];
        dzAudio.mute = true;
        dzAudio.time = 0;
        dzAudio.Play();
    }
    /// <summary>
    /// The null checks skip sources that were not found or have no clip yet, such as on the first
    /// enable when no clip is set in the scene.
    /// </summary>
    private void InitMusic()
    {

        if (pandaAudio != null && pandaAudio.clip != null)
        {
            if (pandaAudio.isPlaying)
            {
                pandaAudio.Pause();
            }
        }
        if (jzgAudio != null && jzgAudio.clip != null)
        {
            if (jzgAudio.isPlaying)
            {
                jzgAudio.Pause();
            }
        }

        if (jtAudio != null && jtAudio.clip != null)
        {
            if (jtAudio.isPlaying)
            {
                jtAudio.Pause();
            }
        }


        if (songAudio != null && songAudio.clip != null)
        {
            if (songAudio.isPlaying)
            {
                songAudio.Pause();
            }
        }

        if (xzqAudio != null && xzqAudio.clip != null)
        {
            if (xzqAudio.isPlaying)
            {
                xzqAudio.Pause();
            }
        }

        if (dzAudio != null && dzAudio.clip != null)
        {
            if (dzAudio.isPlaying)
            {
                dzAudio.Pause();
            }
        }

    }
}
