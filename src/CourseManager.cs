/*
 * Loads a course's downloaded files, or asks the user to download them first when they are missing
 * or out of date. Awake parses the cached course file list into filesList, and the lookup methods
 * below compare its entries with files under APP_PATH plus SAVE_URL. LoadClassFile either hooks
 * the download prompt or starts LoadClassFileAsync. That coroutine fills four name-keyed asset
 * dictionaries, sets a thumbnail and shows links, while Update copies load progress to the slider
 * as long as request is set.
 */
using System.IO;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using System.Collections.Generic;
using UnityEngine.Video;

public class CourseManager : MonoBehaviour
{

	#region 基本参数声明

	private static CourseManager instance;
	public Text txt;
	public Dictionary<string, VideoClip> VideoMembers;  //动画对象存储集合 
	public Dictionary<string, Sprite> SpriteMembers;   //图片对象存储集合 
	public Dictionary<string, TextAsset> TextMembers;   //文本对象存储集合
	public Dictionary<string, AudioClip> AudioMembers;   //音频对象存储集合
	/// <summary>
	/// Parsed from the cached file list in Awake. It stays null when that file is empty, so every
	/// scanning method checks it first.
	/// </summary>
	public List<FileEntity> filesList;    //课的资源文件列表
	public string filePath;
	public Slider sliderBar;    //加载进度条
	public GameObject loadProgress;   //进度条panel

	private AssetBundle assetBundle;      //资源AB包对象
	/// <summary>
	/// Held only while the bundle loads, so Update can copy its progress to the slider. It is set
	/// back to null once loading finishes.
	/// </summary>
	private AssetBundleCreateRequest request;
	/// <summary>
	/// Files that LoadClassFile found missing or out of date. They are handed to the downloader if
	/// the user accepts the prompt.
	/// </summary>
	private List<FileEntity> _DownResDataList;  //需要下载的的资源列表
	/// <summary>
	/// The course entry whose first child Image gets a thumbnail after a successful load. When it
	/// is null, that step is skipped.
	/// </summary>
	private GameObject CourseObj;

	public static CourseManager Instance
	{
		get
		{
			return instance;
		}
	}

	#endregion

	#region Awake()

	private void Awake()
	{
		instance = this;
		try
		{
			SpriteMembers = new Dictionary<string, Sprite>();
			AudioMembers = new Dictionary<string, AudioClip>();
			VideoMembers = new Dictionary<string, VideoClip>();
			TextMembers = new Dictionary<string, TextAsset>();
			_DownResDataList = new List<FileEntity>();
			CourseObj = null;
			string configPath = PublicEntity.APP_PATH + "/" + PublicEntity.FILE_CLASS_INFO;    //本地下载课的文件列表路径
			string content = PublicUtils.ReadFileStr(configPath);
			// An empty read leaves filesList null. Read or JSON errors are only logged, and the
			// dictionaries created above still exist.
			if (content != "")
			{
				filesList = JsonMapper.ToObject<List<FileEntity>>(content);
			}
		}
		catch (System.Exception e)
		{
			Debug.LogException(e);
		}
	}

	#endregion

	#region OnEnable()

	private void OnEnable()
	{

	}

	#endregion

	#region 加载课的资源包

	/// <summary>
	/// 加载课的资源包
	/// </summary>
	/// <param name="abName"></param>
	/// <param name="mp4Name"></param>
	public void LoadClassFile(string abName, string mp4Name, GameObject gameObj)
	{
		CourseObj = gameObj;
		if (_DownResDataList != null && _DownResDataList.Count > 0)     //清空缓存的需要下载的列表
		{
			_DownResDataList.Clear();
		}
		filePath = PublicEntity.APP_PATH + PublicEntity.SAVE_URL + abName;
		string videoUrl = PublicEntity.APP_PATH + PublicEntity.SAVE_URL + mp4Name;
		// Each check returns the list entry to download. It returns null when the local file
		// matches its recorded size or the name is not listed.
		FileEntity magicResData = isExistsFile(filePath, abName);
		FileEntity videoResData = isExistsFile(videoUrl, mp4Name);
		if (magicResData != null)
		{
			_DownResDataList.Add(magicResData);
		}
		if (videoResData != null)
		{
			_DownResDataList.Add(videoResData);
		}
		if (_DownResDataList != null && _DownResDataList.Count > 0)
		{
			PublicUtils.ShowTipsSys("该课资源暂未下载，是否现在下载！", 2);
			// Assigning with = replaces any earlier handlers. Each handler removes both, so one
			// answer to the prompt unhooks them.
			PublicUtils.tipsOk = DownLoadClassRes;
			PublicUtils.tipsClose = CloseDownClass;
		}
		else
		{
			// Clearing first keeps a previous course's assets from staying reachable by name.
			SpriteMembers.Clear();
			AudioMembers.Clear();
			VideoMembers.Clear();
			TextMembers.Clear();
			loadProgress.SetActive(true);
			StartCoroutine(LoadClassFileAsync(filePath));
		}
	}

	#endregion

	#region DownLoadClassRes()

	public void DownLoadClassRes()
	{
		ResUpdateManager.Instance.DownRes(_DownResDataList, 1);
		PublicUtils.tipsOk -= DownLoadClassRes;
		PublicUtils.tipsClose -= CloseDownClass;
	}

	#endregion

	#region  CloseDownClass()

	public void CloseDownClass()
	{
		PublicUtils.tipsClose -= CloseDownClass;
		PublicUtils.tipsOk -= DownLoadClassRes;
	}
	#endregion

	#region 异步加载课的AB包资源

	/// <summary>
	/// 异步加载课的AB包资源
	/// </summary>
	/// <param name="_filePath"></param>
	/// <returns></returns>
	public IEnumerator LoadClassFileAsync(string _filePath)
	{
		// Unload(false) releases the previous bundle's data but keeps objects already loaded from
		// it. Unity cannot load a bundle while another loaded bundle has the same name, so this
		// must run first.
		if (assetBundle != null)
		{
			assetBundle.Unload(false);
		}
		txt.text = "正在加载，请稍等.....";
		request = AssetBundle.LoadFromFileAsync(filePath);
		yield return request;
		assetBundle = request.assetBundle;
		// A missing or unreadable file yields a null bundle. The panel is hidden and the
		// dictionaries stay empty.
		if (assetBundle == null)
		{
			loadProgress.SetActive(false);
			yield break;
		}
		Sprite[] spriteObjs = assetBundle.LoadAllAssets<Sprite>();
		foreach (Sprite spriteObj in spriteObjs)
		{
			// Assigning through the indexer lets a later asset with the same name replace an
			// earlier one, where Add would throw.
			SpriteMembers[spriteObj.name] = spriteObj;
		}
		AudioClip[] audioObjs = assetBundle.LoadAllAssets<AudioClip>();
		foreach (AudioClip audio in audioObjs)
		{
			AudioMembers[audio.name] = audio;
		}
		VideoClip[] videoObjs = assetBundle.LoadAllAssets<VideoClip>();
		foreach (VideoClip video in videoObjs)
		{
			VideoMembers[video.name] = video;
		}
		TextAsset[] textObjs = assetBundle.LoadAllAssets<TextAsset>();
		foreach (TextAsset text in textObjs)
		{
			TextMembers[text.name] = text;
		}
		// Setting request to null stops Update from driving the slider. The final value is set
		// here instead.
		if (request.isDone)
		{
			sliderBar.value = request.progress;
			request = null;
			//更新Video课程的缩略图
			#region 更新Video课程的缩略图

			if (CourseObj != null)
			{
				// Click indexes run on across course types, so types B, D and F subtract an offset
				// to reach their own list. For example, type B with index 14 gives 14 - 12 = 2 and
				// picks qd2SpriteList[1]. Unlisted types leave the thumbnail unchanged.
				int _clickClassIndex = int.Parse(BaseController.clickClassIndex);
				switch (BaseController.clickTypeIndex)
				{
					case "A":
						CourseObj.transform.GetChild(0).GetComponent<Image>().sprite = ClassTypeManager.ClassInstance.qd1SpriteList[_clickClassIndex - 1];
						break;
					case "B":
						_clickClassIndex -= 12;
						CourseObj.transform.GetChild(0).GetComponent<Image>().sprite = ClassTypeManager.ClassInstance.qd2SpriteList[_clickClassIndex - 1];
						break;
					case "C":
						CourseObj.transform.GetChild(0).GetComponent<Image>().sprite = ClassTypeManager.ClassInstance.ylc1SpriteList[_clickClassIndex - 1];
						break;
					case "D":
						_clickClassIndex -= 16;
						CourseObj.transform.GetChild(0).GetComponent<Image>().sprite = ClassTypeManager.ClassInstance.ylc2SpriteList[_clickClassIndex - 1];
						break;
					case "E":
						CourseObj.transform.GetChild(0).GetComponent<Image>().sprite = ClassTypeManager.ClassInstance.ylc3SpriteList[_clickClassIndex - 1];
						break;
					case "F":
						_clickClassIndex -= 10;
						CourseObj.transform.GetChild(0).GetComponent<Image>().sprite = ClassTypeManager.ClassInstance.ylc4SpriteList[_clickClassIndex - 1];
						break;
				}
			}

			#endregion
			ClassTypeManager.ClassInstance.ShowLink();
			loadProgress.SetActive(false);
		}
	}

	private void Update()
	{
		#region Update()   更新下载进度显示

		if (request != null)
		{
			if (sliderBar != null)
			{
				if (request.isDone == false)
				{
					sliderBar.value = request.progress;
				}
			}
		}

		#endregion
	}

	#endregion

	#region 是否有下载资源

	/// <summary>
	/// 是否有下载资源
	/// </summary>
	/// <param name="abType">ab包标识  1 磁性模型 2 虚拟现实模型  3 课程视频 4 游戏课件</param>
	/// <returns></returns>
	public List<FileEntity> IsDownRes(string abType)
	{
		// Returns entries of the given AB_TYPE whose RES_SIZE differs from the local file length,
		// counting a missing file as 0 bytes. For example, an entry of 1200 bytes with a 1000-byte
		// local copy is listed. On an exception, the entries collected so far are returned.
		List<FileEntity> _resDataList = null;
		try
		{
			_resDataList = new List<FileEntity>();
			if (filesList != null && filesList.Count > 0)
			{
				foreach (FileEntity fe in filesList)
				{
					string abName = fe.AB_NAME;
					string _abType = fe.AB_TYPE;
					string tempfilePath = PublicEntity.APP_PATH + PublicEntity.SAVE_URL + abName;
					if (abType.Equals(_abType))
					{
						FileInfo magicFileInfo = new FileInfo(tempfilePath);
						long size_temp = 0;
						//判断下载的资源文件是否存在
						if (magicFileInfo != null && magicFileInfo.Exists)
						{
							//打开已经下载的资源文件
							FileStream fs = new FileStream(tempfilePath, FileMode.OpenOrCreate, FileAccess.Write);
							size_temp = fs.Length;
							fs.Close();
						}
						if (fe.RES_SIZE != size_temp)   //发生更新
						{
							_resDataList.Add(fe);   //需要重新下载资源文件
						}
					}
				}
			}
		}
		catch (System.Exception e)
		{
			Debug.Log("IsDownRes is error:" + e.Message);
		}
		return _resDataList;
	}
	#endregion

	#region 课列表扫描下载资源

	/// <summary>
	///课列表扫描下载资源
	/// </summary>
	/// <param name="abType">ab包标识  1 磁性模型 2 虚拟现实模型  3 课程视频 4 游戏课件</param>
	/// <returns></returns>
	public List<FileEntity> ScanResList(string abType)
	{
		// Returns entries of the given AB_TYPE whose file exists locally, without checking its
		// size. On an exception, the partial list is returned.
		List<FileEntity> _resDataList = null;
		try
		{
			_resDataList = new List<FileEntity>();
			if (filesList != null && filesList.Count > 0)
			{
				foreach (FileEntity fe in filesList)
				{
					string abName = fe.AB_NAME;
					string _abType = fe.AB_TYPE;
					string tempfilePath = PublicEntity.APP_PATH + PublicEntity.SAVE_URL + abName;
					if (abType.Equals(_abType))
					{
						FileInfo magicFileInfo = new FileInfo(tempfilePath);
						//判断下载的资源文件是否存在
						if (magicFileInfo != null && magicFileInfo.Exists)
						{
							_resDataList.Add(fe);
						}
					}
				}
			}
		}
		catch (System.Exception e)
		{
			Debug.Log("ScanResList...isError:" + e.Message);
		}
		return _resDataList;
	}
	#endregion

	#region 无下载资源

	public List<FileEntity> ScanResListByABType(string abType)
	{
		// Returns every non-.mp4 entry of the type, whether downloaded or not. It sets IS_GAME to
		// 1 on the shared filesList entries that are downloaded, and IsVideo reads that flag. The
		// extension test is case-sensitive, so a name ending in .MP4 is kept.
		List<FileEntity> _resDataList = new List<FileEntity>();
		if (filesList != null && filesList.Count > 0)
		{
			foreach (FileEntity fe in filesList)
			{
				string abName = fe.AB_NAME;
				string tempfilePath = PublicEntity.APP_PATH + PublicEntity.SAVE_URL + abName;
				string tempExtension = Path.GetExtension(abName);
				string _abType = fe.AB_TYPE;
				if (".mp4" != tempExtension)
				{
					if (abType.Equals(_abType))
					{
						FileInfo magicFileInfo = new FileInfo(tempfilePath);
						//判断下载的资源文件是否存在
						if (magicFileInfo != null && magicFileInfo.Exists)
						{
							fe.IS_GAME = 1;
						}
						_resDataList.Add(fe);
					}
				}
			}
		}
		return _resDataList;
	}

	#endregion

	#region 是否需要下载ab包资源

	/// <summary>
	/// 是否需要下载ab包资源
	/// </summary>
	/// <param name="filePath"></param>
	/// <returns></returns>
	public FileEntity isExistsFile(string filePath, string abName)
	{
		// With no file list, it returns null, meaning there is nothing to download. A missing file
		// returns the first entry with that AB_NAME. An existing file returns the first same-named
		// entry whose RES_SIZE differs from the file length.
		FileEntity _temp = null;
		if (filesList != null && filesList.Count > 0)
		{
			FileInfo magicFileInfo = new FileInfo(filePath);
			//判断下载的资源文件是否存在
			if (magicFileInfo == null || !magicFileInfo.Exists)
			{
				foreach (FileEntity fe in filesList)
				{
					if (abName.Equals(fe.AB_NAME))
					{
						_temp = fe;
						break;
					}
				}
				return _temp;
			}
			//打开已经下载的资源文件
			FileStream fs = new FileStream(filePath, FileMode.OpenOrCreate, FileAccess.Write);
			long size_temp = fs.Length;
			fs.Close();
			foreach (FileEntity fe in filesList)
			{
				if (abName.Equals(fe.AB_NAME))
				{
					if (fe.RES_SIZE != size_temp)   //发生更新
					{
						_temp = fe;   //需要重新下载资源
						break;
					}
				}
			}
		}
		return _temp;
	}

	#endregion

	#region 是否有Video视频
	/// <summary>
	/// 是否有Video视频
	/// </summary>
	/// <param name="abType">ab包标识  1 磁性模型 2 虚拟现实模型  3 课程视频 4 游戏课件</param>
	/// <param name="_clickClassIndex">点击课的级联Id</param>
	/// <returns></returns>
	public bool IsVideo(string abType, string _clickClassIndex)
	{
		// Both comparisons are done on text, so a click index such as "05" never matches RES_ORDER
		// 5. IS_GAME may have been set by ScanResListByABType, so the result can depend on whether
		// that ran first.
		bool flag = false;
		if (filesList != null && filesList.Count > 0)
		{
			foreach (FileEntity fe in filesList)
			{
				string abName = fe.AB_NAME;
				string _abType = fe.AB_TYPE;
				int _gameType = fe.IS_GAME;
				int _order = fe.RES_ORDER;
				if (abType.Equals(_abType))
				{
					if (_order.ToString() == _clickClassIndex && _gameType.ToString() == "1")
					{
						flag = true;
						break;
					}
				}
			}
		}
		return flag;
	}

	#endregion

	#region 获取动画Video的缩略图名称
	/// <summary>
	/// 获取动画Video的缩略图名称
	/// </summary>
	/// <returns></returns>
	public string GetVideoPic()
	{
		// Builds prefix + index + "_2"; for example, type C with index 5 gives "ylc_5_2". An
		// unlisted type gets no prefix. A non-numeric index throws before anything is appended, so
		// the result is "".
		string bgName = "";
		try
		{
			int _clickClassIndex = int.Parse(BaseController.clickClassIndex);
			switch (BaseController.clickTypeIndex)
			{
				case "A":
				case "B":
					bgName += "qd_";
					break;
				case "C":
				case "D":
					bgName += "ylc_";
					break;
				case "E":
				case "F":
					bgName += "yldb_";
					break;
			}
			bgName += _clickClassIndex + "_" + 2;
		}
		catch (System.Exception e)
		{
			Debug.Log("GetVideoPic is err:" + e.Message);
		}
		return bgName;
	}

	#endregion

	#region 获取Video视频存放路径

	/// <summary>
	/// 获取Video视频存放路径
	/// </summary>
	/// <param name="videoName"></param>
	/// <returns></returns>
	public string GetVideoUrl(string videoName)
	{
		// The .mp4 extension is appended here, so callers pass the bare name. The path parts are
		// joined with no separator added.
		string playUrl = PublicEntity.APP_PATH + PublicEntity.SAVE_URL + videoName + ".mp4";
		return playUrl;
	}

	#endregion
}
