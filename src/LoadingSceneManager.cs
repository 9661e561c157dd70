/*
 * Loads the scene named in BaseController.sceneName in the background and fills the slider. The
 * scene is activated only when the bar is full.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadingSceneManager : MonoBehaviour 
{
	private AsyncOperation myAsyncOperation;
	private Slider sliderBar;
	void Start () 
	{
		sliderBar = transform.Find ("Slider").GetComponent<Slider> ();
		StartCoroutine (LoadScene ());
	}
	private IEnumerator LoadScene()
	{
		myAsyncOperation = SceneManager.LoadSceneAsync (BaseController.sceneName);
		myAsyncOperation.allowSceneActivation = false;
		float progressBar = 0.0f;
		while (progressBar < 1.0f) 
		{
			progressBar = Mathf.MoveTowards (progressBar, myAsyncOperation.progress, 0.02f);
			// While activation is held back, Unity reports progress no higher than 0.9, so the bar
			// is snapped to 1 here to end the loop.
			if (progressBar == 0.9f) 
			{
				progressBar = 1.0f;
			}
			sliderBar.value = progressBar;
			yield return null;
		}
		myAsyncOperation.allowSceneActivation = true;
	}
}
