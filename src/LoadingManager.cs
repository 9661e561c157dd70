using UnityEngine;

public class LoadingManager : MonoBehaviour
{

	public GameObject train;		//火车游戏对象
	public GameObject sun;          //太阳游戏对象
	private float payTime;        //累计时间-火车
	private float payTime2;        //累计时间-太阳
	private float speed;          //速度-火车
	private float speed2;         //速度-太阳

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
		payTime = 0.0f;
		payTime2 = 0.0f;
		speed = 3.0f;
		speed2 = 1.0f;
		train.transform.localPosition = new Vector3(-1054, -123, 0);
		sun.transform.localPosition = new Vector3(-1104, -31, 0);
	}

	#endregion

	#region  Update()

	private void Update()
	{
		if (train.transform.localPosition.x <= 970)
		{
			payTime += Time.deltaTime;
			train.transform.localPosition += new Vector3(payTime * speed, 0, 0);
		}
		else
		{
			payTime = 0.0f;
			train.transform.localPosition = new Vector3(-1054, -123, 0);
		}
		if (sun.transform.localPosition.x <= 3 && sun.transform.localPosition.x >= -1104)
		{
			payTime2 += Time.deltaTime; 
			sun.transform.localPosition += new Vector3(payTime2 * speed2, payTime2 * 0.48f * speed2, 0);
		}
		else if (sun.transform.localPosition.x <= 1101 && sun.transform.localPosition.x > 3)
		{
			payTime2 += Time.deltaTime;
			sun.transform.localPosition += new Vector3(payTime2 * speed2,-( payTime2 * 0.28f * speed2), 0);
		}
		else
		{
			payTime2 = 0.0f;
			sun.transform.localPosition = new Vector3(-1104, -31, 0);
		}
	}

	#endregion
}
