/*
 * Animates a loading screen. A train slides right and wraps to its start, and a sun climbs, then
 * sinks and wraps. Both positions are reset each time the object is enabled.
 */
using UnityEngine;

public class LoadingManager : MonoBehaviour
{

	public GameObject train;		//火车游戏对象
	public GameObject sun;          //太阳游戏对象
	private float trainTime;        //累计时间-火车
	private float sunTime;        //累计时间-太阳
	private float trainSpeed;          //速度-火车
	private float sunSpeed;         //速度-太阳

	public static LoadingManager _loadInstance;


	public static LoadingManager GetLoadInstance
	{
		get
		{
			return _loadInstance;
		}
	}

	public void Awake()
	{
		_loadInstance = this;
	}
	#region OnEnable()

	private void OnEnable()
	{
		trainTime = 0.0f;
		sunTime = 0.0f;
		trainSpeed = 3.0f;
		sunSpeed = 1.0f;
		train.transform.localPosition = new Vector3(-1054, -123, 0);
		sun.transform.localPosition = new Vector3(-1104, -31, 0);
	}

	#endregion

	#region  Update()

	private void Update()
	{
		if (train.transform.localPosition.x <= 970)
		{
			trainTime += Time.deltaTime;
			// The step grows with trainTime, so the train accelerates: after one second of
			// accumulated time, each frame moves it 3 units.
			train.transform.localPosition += new Vector3(trainTime * trainSpeed, 0, 0);
		}
		else
		{
			trainTime = 0.0f;
			train.transform.localPosition = new Vector3(-1054, -123, 0);
		}
		// Left of x = 3, the sun rises 0.48 units per unit moved right. From 3 to 1101 it falls
		// 0.28 per unit, and past that it resets.
		if (sun.transform.localPosition.x <= 3 && sun.transform.localPosition.x >= -1104)
		{
			sunTime += Time.deltaTime; 
			sun.transform.localPosition += new Vector3(sunTime * sunSpeed, sunTime * 0.48f * sunSpeed, 0);
		}
		else if (sun.transform.localPosition.x <= 1101 && sun.transform.localPosition.x > 3)
		{
			sunTime += Time.deltaTime;
			sun.transform.localPosition += new Vector3(sunTime * sunSpeed,-( sunTime * 0.28f * sunSpeed), 0);
		}
		else
		{
			sunTime = 0.0f;
			sun.transform.localPosition = new Vector3(-1104, -31, 0);
		}
	}

	#endregion
}
