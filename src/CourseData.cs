/*
 * Turns a course button press into a request to load that lesson, and draws the course number on
 * the button. Awake wires the click to OnBtnClick, which takes the class index from the object
 * name, picks a file prefix from the shared BaseController.clickTypeIndex, and passes the built
 * asset and video names to CourseManager. InitData is called separately; it sets the number from
 * digit sprites and may swap the picture.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CourseData : MonoBehaviour
{

    private Image coursePic, courseBg;

    private GameObject shiObj, geObj;

    /// <summary>
    /// Indexed by digit, so it needs sprites at indices 0 through 9.
    /// </summary>
    public List<Sprite> courseNums;

    private void Awake()
    {
        GetComponent<Button>().onClick.AddListener(() => { OnBtnClick(); });
    }

    private void OnBtnClick()
    {
        string btnName = this.gameObject.name;
        if (btnName.IndexOf("Course_") > -1)
        {
            // An object named "Course_12" gives "12".
            BaseController.clickClassIndex = btnName.Substring(btnName.LastIndexOf("_") + 1);

            string pre_title = "";
            // A and B share one prefix, C and D another, and E and F a third. Any other type
            // leaves the prefix empty.
            switch (BaseController.clickTypeIndex)
            {
                case "A":
                    pre_title = "qd_";
                    break;
                case "B":
                    pre_title = "qd_";
                    break;
                case "C":
                    pre_title = "ylc_";
                    break;
                case "D":
                    pre_title = "ylc_";
                    break;
                case "E":
                    pre_title = "yldb_";
                    break;
                case "F":
                    pre_title = "yldb_";
                    break;
            }
            // For type A and class 12 these are "qd_12_2.mp4" and "qd_12.ab".
            string _videoName = pre_title + BaseController.clickClassIndex + "_2.mp4";
            string _assetName = pre_title + BaseController.clickClassIndex + ".ab";

            CourseManager.Instance.LoadClassFile(_assetName, _videoName, this.gameObject);
        }
    }

    public void InitData(int classId, Sprite _coursePic, int _isExists)
    {
        coursePic = this.transform.GetChild(0).GetComponent<Image>();
        courseBg = this.transform.GetChild(1).GetComponent<Image>();
        shiObj = this.transform.GetChild(2).GetChild(1).GetChild(0).gameObject;
        geObj = this.transform.GetChild(2).GetChild(1).GetChild(1).gameObject;

        // Class 7 hides the first digit image and shows 7. Class 23 shows 2, then 3.
        if (classId < 10)
        {
            shiObj.SetActive(false);
            geObj.GetComponent<Image>().sprite = courseNums[classId];
        }
        else
        {
            shiObj.SetActive(true);
            int weishu = classId / 10;
            int geshu = classId % 10;
            shiObj.GetComponent<Image>().sprite = courseNums[weishu];
            geObj.GetComponent<Image>().sprite = courseNums[geshu];
        }
        // Any other value keeps the prefab's existing picture.
        if (_isExists == 1)
        {
            coursePic.sprite = _coursePic;
        }
    }
}
