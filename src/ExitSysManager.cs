/*
 * Hooks up the two buttons under this dialog's first child: the first hides and destroys the
 * dialog, and the second quits the application.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExitSysManager : MonoBehaviour
{
	private Button BtnCancel;
	private Button BtnOk;

	private void Awake()
	{
		BtnCancel = transform.GetChild(0).GetChild(0).GetComponent<Button>();
		BtnOk = transform.GetChild(0).GetChild(1).GetComponent<Button>();
	}
	private void Start()
	{
		BtnCancel.onClick.AddListener(OnBtnCancel);
		BtnOk.onClick.AddListener(OnBtnOk);
	}

	private void OnBtnCancel()
	{
		this.gameObject.SetActive(false);
		Destroy(this.gameObject);
	}
	private void OnBtnOk()
	{
		Application.Quit();
	}
}
