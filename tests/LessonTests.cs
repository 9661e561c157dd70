/*
 * Drives a lesson of book A from end to end: downloading and opening it from the course list, the
 * video section, the timed practice game and the drag game. OpenLesson registers, opens book A and
 * calls MainHelper.OpenLesson1 to fetch and show lesson 1. The helpers then wait on the practice
 * music's clock, or move animals by offsets from their current local positions. Every test resets
 * isOpenQd1 in finally because the flag is static and shared with later tests.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

public class LessonTests
{
    /// <summary>
    /// Returns the sprite name of the named object's Image; the tests use it to read countdown
    /// digits and the link number.
    /// </summary>
    static string Sprite(string name)
    {
        return World.Find(name).GetComponent<Image>().sprite.name;
    }

    /// <summary>A fresh account with book A open, lesson 1 downloaded and shown.</summary>
    static void OpenLesson()
    {
        MainHelper.Register();
        ExpiredUtils.isOpenQd1 = 1;
        World.Click("small_1");
        MainHelper.OpenLesson1();
    }

    static AudioSource PracticeMusic()
    {
        return World.Find("Practice").GetComponent<AudioSource>();
    }

    /// <summary>Runs frames until the practice music has played to the given time.</summary>
    static void At(float time)
    {
        // The wait needs both isPlaying and the time, so a clip that has stopped does not end the
        // wait even when its time is high enough.
        AudioSource music = PracticeMusic();
        World.Until(() => music.isPlaying && music.time >= time, "the music at " + time);
    }

    /// <summary>Presses a key at the given music time; true when a reward appeared for it.</summary>
    static bool Press(int key, float time)
    {
        At(time);
        // A hit shows up as a new child named Monkey under Notes, so the count is taken just
        // before the key is clicked and compared right after.
        int before = Monkeys();
        Runtime.Click(World.Find("Btn_qin_" + key));
        return Monkeys() > before;
    }

    static int Monkeys()
    {
        int count = 0;
        // Only direct children named exactly Monkey are counted; any other note objects are
        // ignored.
        foreach (Transform child in World.Find("Notes").transform)
            if (child.name == "Monkey") count++;
        return count;
    }

    /// <summary>Waits for the end of the song; returns how many stars show.</summary>
    static int Stars()
    {
        World.Until(() => World.Active("GameOver"), "the game-over panel");
        int count = 0;
        // Only star children whose own active flag is on count as shown.
        foreach (Transform star in World.Find("Stars").transform)
            if (star.gameObject.activeSelf) count++;
        return count;
    }

    static Vector3 Local(string name)
    {
        return World.Find(name).transform.localPosition;
    }

    /// <summary>Drags an animal by the offset that brings it from where it is onto the named place.</summary>
    static void DragOnto(string animal, Vector3 place)
    {
        Vector3 from = Local(animal);
        // Only x and y go into the drag, so any z difference is ignored. For example, from (100,
        // 0) to a pit at (250, -40) the drag is (150, -40).
        Runtime.Drag(World.Find(animal), new Vector2(place.x - from.x, place.y - from.y));
    }

    static bool Muted(string animal)
    {
        return World.Find(animal).GetComponent<AudioSource>().mute;
    }

    [Fact]
    public void CourseItemDownloadsThenOpensTheLesson()
    {
        MainHelper.Register();
        try
        {
            ExpiredUtils.isOpenQd1 = 1;
            World.Click("small_1");
            Image pic = World.Find("Course_1").transform.Find("Pic").GetComponent<Image>();
            World.Click("Course_1");
            // A course whose bundle is missing asks before downloading. Cancelling must close the
            // dialog without fetching qd_1.ab or opening the lesson.
            Assert.Equal("该课资源暂未下载，是否现在下载！", World.Find("TipsText").GetComponent<Text>().text);
            World.Click("BtnCancel");
            World.Run(1);
            Assert.False(World.Active("TipsSys"));
            Assert.False(File.Exists(MainHelper.Res("qd_1.ab")));
            Assert.False(World.Active("LinkMiddle"));

            MainHelper.OpenLesson1();
            Assert.True(File.Exists(MainHelper.Res("qd_1_2.mp4")));
            // Once the lesson is open, the link number shows linkNum_1 and the course item's
            // picture has switched to qd1_0.
            Assert.Equal("linkNum_1", Sprite("linkGe"));
            Assert.Equal("qd1_0", pic.sprite.name);
            Assert.False(World.Active("MenuMiddle"));
            World.Click("BtnReturn");
            Assert.True(World.Active("MenuMiddle"));
            Assert.False(World.Active("LinkMiddle"));

            // With the files now present, the same click opens the lesson directly with no tips
            // dialog.
            World.Click("Course_1");
            Assert.False(World.Active("TipsSys"));
            Assert.True(World.Active("LinkMiddle"));

            // A bundle whose size no longer matches the catalogue is offered and fetched again.
            World.Click("BtnReturn");
            long size = new FileInfo(MainHelper.Sample("qd_1.ab")).Length;
            // Overwriting the bundle with seven bytes of text makes its size differ, so
            // OpenLesson1 finds it offered again and the fetched file ends at the sample's size.
            File.WriteAllText(MainHelper.Res("qd_1.ab"), "partial");
            MainHelper.OpenLesson1();
            Assert.Equal(size, new FileInfo(MainHelper.Res("qd_1.ab")).Length);

            // One of the right size that can't be read: the loading closes and no lesson opens.
            World.Click("BtnReturn");
            // A zero-filled file of the exact length passes the size check but is not a readable
            // bundle. The loading progress must close and no lesson may open.
            File.WriteAllBytes(MainHelper.Res("qd_1.ab"), new byte[size]);
            World.Click("Course_1");
            World.Run(0.5f);
            Assert.False(World.Active("LoadProgress"));
            Assert.False(World.Active("LinkMiddle"));
        }
        finally
        {
            ExpiredUtils.isOpenQd1 = 0;
        }
    }

    [Fact]
    public void VideoSectionPlaysTheLessonVideo()
    {
        try
        {
            OpenLesson();
            AudioSource music = World.Find("Main").GetComponent<AudioSource>();
            Assert.True(music.isPlaying);
            World.Click("LinkObj_1");
            // Opening the video pauses Main's background music.
            Assert.False(music.isPlaying);
            VideoPlayer video = World.Find("Video").GetComponent<VideoPlayer>();
            // The player's url is the downloaded file under Res, and File.Exists confirms it is a
            // local path.
            Assert.EndsWith("/Res/qd_1_2.mp4", video.url);
            Assert.True(File.Exists(video.url));
            Assert.True(video.isPlaying);
            World.Click("BtnReturnVideo");
            Assert.False(video.isPlaying);
            Assert.False(World.Active("LinkPanel"));
            Assert.True(World.Active("LinkMiddle"));
        }
        finally
        {
            ExpiredUtils.isOpenQd1 = 0;
        }
    }

    [Fact]
    public void PracticeCountsDownPlaysAndScores()
    {
        try
        {
            OpenLesson();
            World.Click("LinkObj_2");
            Assert.False(World.Active("GoObj"));
            for (int i = 0; i < 4; i++)
            {
                // The countdown shows its first image 0.7 s after the click, then changes every
                // second from LimitTime_0 to LimitTime_3.
                World.Run(i == 0 ? 0.7f : 1f);
                Assert.Equal("LimitTime_" + i, Sprite("GoObj"));
            }
            // 1.5 s after the last number the countdown is hidden and the practice clip lx is
            // playing.
            World.Run(1.5f);
            Assert.False(World.Active("GoObj"));
            Assert.Equal("lx", PracticeMusic().clip.name);
            Assert.True(PracticeMusic().isPlaying);

            // The first note yf_1 appears between 0.9 s and 1.05 s of music, and the second is
            // shown by 1.65 s.
            At(0.9f);
            Assert.False(World.Active("yf_1"));
            At(1.05f);
            Assert.True(World.Active("yf_1"));
            Assert.True(Press(1, 1.05f));
            At(1.65f);
            Assert.True(World.Active("yf_2"));

            // Only the first note was hit, which earns a single star.
            Assert.Equal(1, Stars());
            World.Click("BtnReplayPra");
            Assert.False(World.Active("GameOver"));
            // Replaying restarts the countdown, so LimitTime_0 shows again after 0.7 s.
            World.Run(0.7f);
            Assert.Equal("LimitTime_0", Sprite("GoObj"));
            World.Click("BtnReturnLYL");
            Assert.False(World.Active("LinkPanel"));
        }
        finally
        {
            ExpiredUtils.isOpenQd1 = 0;
        }
    }

    [Fact]
    public void PracticeScoresOnlyTheCurrentNoteInItsWindow()
    {
        try
        {
            OpenLesson();
            World.Click("LinkObj_2");
            // The first note is key 1 at 1.0 s, the second key 2 at 1.6 s, the last key 1 at 4.6 s: each scores
            // once, from 0.5 s before to 1 s after, even when the next note is already current.
            Assert.False(Press(1, 0.45f));
            // Key 2 at 0.6 s scores nothing, because only key 1's note is current then. The
            // earlier press at 0.45 s fell before that note's window opened at 0.5 s.
            Assert.False(Press(2, 0.6f));
            Assert.True(Press(1, 0.6f));
            // A repeat of key 1 at 0.7 s finds that note already scored.
            Assert.False(Press(1, 0.7f));
            // At 2.0 s the third note's window has already opened (2.3 - 0.5 = 1.8 s), yet key 2
            // still scores for the second note.
            Assert.True(Press(2, 2.0f));
            Assert.True(Press(1, 5.5f));
            // 5.7 s is past the last note's window end at 5.6 s, and that note has already scored.
            Assert.False(Press(1, 5.7f));
        }
        finally
        {
            ExpiredUtils.isOpenQd1 = 0;
        }
    }

    [Fact]
    public void PracticeStarsFollowTheShareHit()
    {
        // The practice song's six notes with their times and keys; each press is made 0.05 s after
        // its note.
        float[] times = { 1.0f, 1.6f, 2.3f, 3.0f, 3.8f, 4.6f };
        int[] keys = { 1, 2, 3, 4, 2, 1 };
        try
        {
            OpenLesson();
            World.Click("LinkObj_2");
            Image tip = World.Find("PracticeBg").transform.Find("GameOver/Tishi").GetComponent<Image>();
            // Hitting 1, 2 and 4 of the six notes gives 1, 2 and 3 stars. The tip changes from
            // ts_0 to ts_1 only at 4 hits, so 2 of 6 already earns a second star.
            int[] hits = { 1, 2, 4 };
            int[] stars = { 1, 2, 3 };
            string[] tips = { "ts_0", "ts_0", "ts_1" };
            for (int round = 0; round < hits.Length; round++)
            {
                // Each round after the first starts through the replay button.
                if (round > 0) World.Click("BtnReplayPra");
                for (int i = 0; i < hits[round]; i++) Assert.True(Press(keys[i], times[i] + 0.05f));
                Assert.Equal(stars[round], Stars());
                Assert.Equal(tips[round], tip.sprite.name);
            }
            World.Click("BtnReturnPra");
            Assert.False(World.Active("LinkPanel"));
        }
        finally
        {
            ExpiredUtils.isOpenQd1 = 0;
        }
    }

    [Fact]
    public void DragGamePlaysMutedTracksAndTakesAnAnimalIntoAPit()
    {
        string[] animals = { "panda", "jzg", "jt", "song", "xzq", "dz" };
        try
        {
            OpenLesson();
            World.Click("LinkObj_3");
            // Each of the six animals carries its own track, drag_1 to drag_6 in this order,
            // already playing but muted.
            for (int i = 0; i < animals.Length; i++)
            {
                AudioSource track = World.Find(animals[i]).GetComponent<AudioSource>();
                Assert.Equal("drag_" + (i + 1), track.clip.name);
                Assert.True(track.isPlaying);
                Assert.True(track.mute);
            }
            Transform pit = World.Find("Animals").transform.Find("keng_1");
            // Dropping an animal on an empty pit snaps it to the pit's position, shows the pit and
            // unmutes its track.
            DragOnto("panda", pit.localPosition);
            Assert.Equal(pit.localPosition, Local("panda"));
            Assert.True(pit.gameObject.activeSelf);
            Assert.False(Muted("panda"));
            World.Click("BtnDragReturn");
            Assert.False(World.Active("LinkPanel"));
        }
        finally
        {
            ExpiredUtils.isOpenQd1 = 0;
        }
    }

    [Fact]
    public void DragGamePitsTakenElsewhereAndBottom()
    {
        try
        {
            OpenLesson();
            World.Click("LinkObj_3");
            Transform animals = World.Find("Animals").transform;
            Vector3 pandaHome = Local("panda"), jzgHome = Local("jzg"), jtHome = Local("jt");
            GameObject keng1 = animals.Find("keng_1").gameObject, keng4 = animals.Find("keng_4").gameObject;

            DragOnto("panda", keng1.transform.localPosition);
            // A second animal dropped on the occupied pit goes back home and stays muted, while
            // the first stays in place.
            DragOnto("jzg", keng1.transform.localPosition);
            Assert.Equal(jzgHome, Local("jzg"));
            Assert.True(Muted("jzg"));
            Assert.Equal(keng1.transform.localPosition, Local("panda"));
            Assert.True(keng1.activeSelf);

            // After a drop 150 units above the pit, the panda returns home, is muted again and the
            // pit is hidden.
            DragOnto("panda", keng1.transform.localPosition + new Vector3(0, 150, 0));
            Assert.Equal(pandaHome, Local("panda"));
            Assert.True(Muted("panda"));
            Assert.False(keng1.activeSelf);

            DragOnto("jt", keng4.transform.localPosition);
            Assert.False(Muted("jt"));
            // A drop onto Bottom_kuang sends the animal home, mutes it and hides the pit it had
            // taken.
            DragOnto("jt", animals.Find("Bottom_kuang").localPosition);
            Assert.Equal(jtHome, Local("jt"));
            Assert.True(Muted("jt"));
            Assert.False(keng4.activeSelf);

            // From a pit onto a taken one: home, and muted again.
            DragOnto("jt", keng4.transform.localPosition);
            DragOnto("panda", keng1.transform.localPosition);
            // jt leaves keng_4 for the pit the panda holds, so it is sent home muted and keng_4 is
            // hidden too.
            DragOnto("jt", keng1.transform.localPosition);
            Assert.Equal(jtHome, Local("jt"));
            Assert.True(Muted("jt"));
            Assert.False(keng4.activeSelf);
        }
        finally
        {
            ExpiredUtils.isOpenQd1 = 0;
        }
    }
}
