/*
 * Drives the message popup created by PublicUtils.ShowTipsSys. It finds its text and four buttons,
 * shows the buttons that fit the chosen layout and routes the clicks. OK, cancel and close go back
 * to PublicUtils, which hides the popup and runs the static callbacks. Copy puts the text on the
 * clipboard and destroys the popup, so the next ShowTipsSys creates a new one.
 */
using UnityEngine;
using UnityEngine.UI;
public class TipsSysManager : MonoBehaviour
{
    Button btnOk;
    Button btnCancel;
    Button btnCopy;
    Button btnClose;
    Text tipContent;
    ushort uFlag;
    string showContents;
    private void Awake()
    {
        uFlag = 0;
        // Depends on the prefab hierarchy. The first child must hold, in order, the text, cancel,
        // OK, copy and close objects; reordering them wires the wrong buttons.
        tipContent = transform.GetChild(0).GetChild(0).GetComponent<Text>();
        btnCancel = transform.GetChild(0).GetChild(1).GetComponent<Button>();
        btnOk = transform.GetChild(0).GetChild(2).GetComponent<Button>();
        btnCopy = transform.GetChild(0).GetChild(3).GetComponent<Button>();
        btnClose = transform.GetChild(0).GetChild(4).GetComponent<Button>();
    }
    private void Start()
    {
        btnOk.onClick.AddListener(PublicUtils.OnOkTips);
        btnCopy.onClick.AddListener(OnCopyTips);
        btnCancel.onClick.AddListener(PublicUtils.OnCancelTips);
        btnClose.onClick.AddListener(PublicUtils.OnCancelTips);
    }
    public void OnInitData(string showContent, ushort flag)
    {
        this.uFlag = flag;
        // The text is stored so the copy button copies the last message shown.
        showContents = showContent;
        switch (flag)
        {
            case 0:
                btnCancel.gameObject.SetActive(false);
                btnOk.gameObject.SetActive(false);
                btnCopy.gameObject.SetActive(true);
                tipContent.text = showContent;
                break;
            case 1:
                btnCancel.gameObject.SetActive(false);
                btnOk.gameObject.SetActive(false);
                btnCopy.gameObject.SetActive(false);
                tipContent.text = showContent;
                break;
            case 2:
                btnCancel.gameObject.SetActive(true);
                btnOk.gameObject.SetActive(true);
                btnCopy.gameObject.SetActive(false);
                tipContent.text = showContent;
                break;
        }
    }
    void OnCancelTips()
    {
        gameObject.SetActive(false);
        Destroy(gameObject);
    }
    void OnCopyTips()
    {
        // Sets the system clipboard through Unity, then hides and destroys this popup.
        GUIUtility.systemCopyBuffer = showContents;
        gameObject.SetActive(false);
        Destroy(gameObject);
    }
}
