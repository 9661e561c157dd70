/*
 * Plays five looping sprite animations, one per child Image, by advancing every index once per
 * FixedUpdate and showing the sprite at that index. Child order fixes which list drives which
 * Image: children 0 to 4 take the cat, dog, panda, boy and girl lists.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ChangeXlz : MonoBehaviour
{
    private int catIndex;
    private int dogIndex;
    private int pandaIndex;
    private int boyIndex;
    private int girlIndex;
    private Image cat;
    private Image dog;
    private Image panda;
    private Image boy;
    private Image girl;

    public List<Sprite> catPics;
    public List<Sprite> dogPics;
    public List<Sprite> pandaPics;
    public List<Sprite> boyPics;
    public List<Sprite> girlPics;

    private void Awake()
    {
        catIndex = 0;
        dogIndex = 0;
        pandaIndex = 0;
        boyIndex = 0;
        girlIndex = 0;

        cat = transform.GetChild(0).GetComponent<Image>();
        dog = transform.GetChild(1).GetComponent<Image>();
        panda = transform.GetChild(2).GetComponent<Image>();
        boy = transform.GetChild(3).GetComponent<Image>();
        girl = transform.GetChild(4).GetComponent<Image>();
    }

    /// <summary>
    /// Each index is incremented before it is wrapped and used, so the first frame shown is 1 and 0
    /// appears only after a wrap. The first three wrap after 127 and need 128 sprites, while boy
    /// and girl wrap after 36 and need 37. Runs at the fixed physics timestep, not once per
    /// rendered frame.
    /// </summary>
    void FixedUpdate()
    {
        catIndex++;
        dogIndex++;
        pandaIndex++;
        boyIndex++;
        girlIndex++;

        if (catIndex > 127)
        {
            catIndex = 0;
        }
        cat.sprite = catPics[catIndex];
        if (dogIndex > 127)
        {
            dogIndex = 0;
        }
        dog.sprite = dogPics[dogIndex];
        if (pandaIndex > 127)
        {
            pandaIndex = 0;
        }
        panda.sprite = pandaPics[pandaIndex];
        if (boyIndex > 36)
        {
            boyIndex = 0;
        }
        boy.sprite = boyPics[boyIndex];
        if (girlIndex > 36)
        {
            girlIndex = 0;
        }
        girl.sprite = girlPics[girlIndex];
    }
}
