/*
 * Loads a video catalog and takes the user from the catalog list to a playing 360 video. Start
 * runs LoadXML, which fetches catalog.xml or falls back to the copy cached in PlayerPrefs, then
 * fills carouselContent one panel at a time through AddVideoToList. Each panel's button calls
 * OpenSingleVideo, which stores the selection in the sel* fields. RefreshSingleVideo,
 * PlayWithCheck, DownloadVideo, CancelDownload and OnRemoveComplete all build the same local cache
 * path from those fields. Playback starts SwitchOrientation to landscape alongside DownloadVideo,
 * which waits for the switch and for a cardboard or smartphone choice before it loads and plays.
 * CancelDownload reverses this back to portrait.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using System.Xml.Serialization;
using UnityEngine.UI;
using talvirel;
using PlayerPrefs = PreviewLabs.PlayerPrefs;


public class XMLController : MonoBehaviour {

	/// <summary>
	/// Used as a plain prefix: "checkconnection.html" and "catalog.xml" are appended with no
	/// separator, so it must end with one.
	/// </summary>
	public string serverURL;
	/// <summary>
	/// When true, cached thumbnails and videos are treated as absent, so they are downloaded again
	/// and every play runs a connection check first.
	/// </summary>
	public bool ignoreCache;

	/// <summary>
	/// Seconds LoadXML waits for the catalog before it gives up and uses the cached copy.
	/// </summary>
	public float timeOut = 5.0f;

	public Cardboard cardboardScript;
	public GameObject sphere;
	public GameObject stereoSphere;

	public GameObject cardboardCamera;
	public GameObject smartphoneCamera;

	public GameObject horizontalCanvas;
	public GameObject verticalCanvas;
	public GameObject smartphoneCanvas;

	public GameObject loadingXML;
	public GameObject videos;
	public GameObject selectedVideo;
	public GameObject infoButton;
	public GameObject infoPanel;

	public CanvasGroup fadeBlackCanvas;

	/// <summary>
	/// Each half of the SwitchOrientation fade takes 1/alphaSpeed seconds; FadeOut runs five times
	/// slower, so with 3 that is about 0.33 s per half and 1.67 s for FadeOut.
	/// </summary>
	[Tooltip("Speed of the fadein/out when switching orientation")]
	public float alphaSpeed = 3;

	public MPMP videoPlayer;

	// Set to true whenever the catalog download or the connection check reaches the server
	public bool hasConnection = false;

	// Vertical Canvas
	private RectTransform logoPos;
	private Image blackCover;

	// Horizontal Canvas

	// Downloading panel
	private Transform carouselContent;

	private GameObject selDownloading;

	private GameObject selCountdown;
	private RectTransform chooseExperience;
	private RectTransform putHeadphones;
	private GameObject headphoneCardboard;
	private GameObject headphoneSmartphone;

	private GameObject selDownloaded;
	private GameObject selNotDownloaded;

	// Cardboard/Smartphone
	private Text selCountdownText;

	private string currentXML;

	// Selected Video
	private Transform barFill;
	private Text barText;
	private Text selTitle;
	private Text selDescription;
	private Image selPicture;
	private AspectRatioFitter selPictureFitter;
	private string selVideoId;
	private string selVideoPath;
	private float selVideoSize;
	private bool selVideoStereo;
	private Text downloadBarText;
	private Transform downloadBarFill;
	/// <summary>
	/// Set by the mode buttons and cleared by RefreshSingleVideo; DownloadVideo does not play until
	/// one of them is true.
	/// </summary>
	private bool cardboardMode = false;
	private bool smartphoneMode = false;

	/// <summary>
	/// Kept so CancelDownload can stop the running DownloadVideo.
	/// </summary>
	private IEnumerator downloadRoutine;
	/// <summary>
	/// Set to null once the file is saved, so CancelDownload only disposes a request that has not
	/// finished.
	/// </summary>
	private WWW wwwVideo;

	/// <summary>
	/// switching is true while SwitchOrientation runs and checking while CheckConnectionRoutine
	/// runs; PlaySingleVideo and CancelDownload refuse to act while these are set.
	/// </summary>
	private bool switching = false;
	private bool checking = false;

	private RotateCamera smartphoneScript;



	public Text debugText;



	// Use this for initialization
	void Awake () {

		// Keeps the screen on during long downloads and playback.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		// Get Vertical Canvas
		logoPos = verticalCanvas.transform.Find ("TopBar/Logo").GetComponent<RectTransform> ();
		// The logo starts 860 units below its resting place; LoadXML slides it to zero once the
		// list is built.
		logoPos.anchoredPosition = new Vector2(0,-860);
		blackCover = verticalCanvas.transform.Find ("BlackCover").GetComponent<Image>();


		// Get Horizontal Canvas
		carouselContent = videos.transform.Find ("Viewport/Content");	



		// Selected Video
		selTitle = selectedVideo.transform.Find("Text/Title").GetComponent<Text>();
		selDescription = selectedVideo.transform.Find("Text/Description").GetComponent<Text>();
		selPicture = selectedVideo.transform.Find("PictureContainer/Picture").GetComponent<Image>();
		selPictureFitter = selectedVideo.transform.Find("PictureContainer/Picture").GetComponent<AspectRatioFitter>();
		selDownloaded = selectedVideo.transform.Find ("Text/Downloaded").gameObject;
		selNotDownloaded = selectedVideo.transform.Find ("Text/NotDownloaded").gameObject;
		// The player is found by its scene object name and replaces whatever was assigned in the
		// inspector.
		videoPlayer = GameObject.Find ("MPMP.instance").GetComponent<MPMP> ();



		// Horizontal
		selDownloading = horizontalCanvas.transform.Find ("Downloading").gameObject;
		downloadBarText = selDownloading.transform.Find("DownloadPerc").GetComponent<Text>();
		downloadBarFill = selDownloading.transform.Find("DownloadBar");

		selCountdown = horizontalCanvas.transform.Find ("Countdown").gameObject;
		selCountdownText = selCountdown.transform.Find("Text").GetComponent<Text>();

		chooseExperience = horizontalCanvas.transform.Find ("ChooseExperience").GetComponent<RectTransform>();
		putHeadphones = horizontalCanvas.transform.Find ("PutHeadphones").GetComponent<RectTransform>();
		headphoneCardboard = putHeadphones.transform.Find ("Cardboard").gameObject;
		headphoneSmartphone = putHeadphones.transform.Find ("NoCardboard").gameObject;

		smartphoneScript = smartphoneCamera.GetComponent<RotateCamera> ();


		// Disable Cardboard
		blackCover.color = verticalCanvas.transform.Find ("Background").GetComponent<Image> ().color;
		blackCover.gameObject.SetActive (true);
		cardboardScript.VRModeEnabled = false;
		cardboardCamera.SetActive (false);
		smartphoneCamera.SetActive (true);


		infoButton.SetActive (false);
		infoPanel.SetActive (false);

		loadingXML.SetActive (false);
		videos.SetActive (false);
		selectedVideo.SetActive (false);
		fadeBlackCanvas.gameObject.SetActive (false);

		verticalCanvas.SetActive (true);
		horizontalCanvas.SetActive (false);
		smartphoneCanvas.SetActive (false);
		smartphoneScript.enabled = false;

		// When playback completes, OnPlaybackCompleted calls CancelDownload, which returns to
		// portrait and the selection panel.
		videoPlayer.OnPlaybackCompleted += OnPlaybackCompleted;
		videoPlayer.OnError += OnErrorVideo;
	}

	void Start() {

		StartCoroutine (LoadXML ());
	}

	public void Reset() {

		loadingXML.SetActive (false);
		videos.SetActive (true);
	}

	public void Reconnect() {
		
		StartCoroutine (LoadXML ());
	}


	/// <summary>
	/// Destroy takes effect only later in the frame, so DetachChildren empties the parent at once,
	/// before new panels are added.
	/// </summary>
	private void EmptyTransform( Transform parent) {
		foreach (Transform transf in parent) {
			GameObject.Destroy (transf.gameObject);
		}
		parent.DetachChildren ();
	}

	public void OnNoInternetComplete() {

		Reconnect ();
	}

	public void CheckConnection() {

		StartCoroutine (CheckConnectionRoutine (true));
	}

	/// <summary>
	/// Any request error sets hasConnection to false. With loader true (the Retry path through
	/// CheckConnection), it shows a preloader and starts playback itself when the server answers.
	/// With false, the caller reads hasConnection afterwards, as PlayWithCheck does.
	/// </summary>
	private IEnumerator CheckConnectionRoutine(bool loader = false) {

		checking = true;

		if (loader) {
			MNP.ShowPreloader ("Checking Connection", "Please wait...");
		}

		// Unlike the catalog request, this one has no time limit.
		WWW www = new WWW (serverURL + "checkconnection.html");

		yield return www;

		if (string.IsNullOrEmpty(www.error)) {
			// CONNECTION!

			hasConnection = true;

		} else {
			//NOT CONNECTION!
			hasConnection = false;
		}

		if (loader) {
			MNP.HidePreloader ();

			if (hasConnection) {
				
				StartCoroutine (SwitchOrientation (true));
				downloadRoutine = DownloadVideo();
				StartCoroutine(downloadRoutine);

			} 
		}

		checking = false;


	}
	



	/// <summary>
	/// Polls the catalog request each frame for up to timeOut seconds. On success it caches the
	/// text under "catalog". On failure it uses the cached copy, or shows a dialog whose completion
	/// calls Reconnect to start this routine again. It then rebuilds the list, slides the logo in
	/// and fades the cover away.
	/// </summary>
	private IEnumerator LoadXML() {

		Debug.Log ("Downloading XML");

		loadingXML.SetActive (true);


		WWW www = new WWW (serverURL + "catalog.xml");

		float timer = 0;
		bool connectionTimeOut = false;

		while (!www.isDone && !connectionTimeOut) {

			// For example, with timeOut 5 at 60 frames per second the timer passes 5 after about
			// 301 frames, and the loop exits at the next check.
			if (timer > timeOut) {
				connectionTimeOut = true;
			}



			timer += Time.deltaTime;
			yield return new WaitForEndOfFrame ();
		}

		if (!connectionTimeOut) {
			yield return www;
		} else {
			www.Dispose ();
		}
		// After a time-out, connectionTimeOut is checked first, so the error of the disposed
		// request is never read.
		if (connectionTimeOut || (!string.IsNullOrEmpty(www.error))) {

			if (connectionTimeOut) {
				Debug.Log ("Connection Time Out!");
			} else {
				Debug.Log ("Error downloading XML: " + www.error);
			}

			if (!PlayerPrefs.HasKey ("catalog")) {
				// Show no conectionPanel!
				Debug.Log ("No internet and no cache!");
				MobileNativeMessage nointernetDialog = new MobileNativeMessage("No Connection", "You must have internet the first you use this application.", "Reconnect");
				nointernetDialog.OnComplete += OnNoInternetComplete;

				// The loading indicator stays visible until the Reconnect dialog starts a new
				// LoadXML.
				yield break;
			} else {
				// With a cached catalog the app goes on offline, using the last downloaded list.
				hasConnection = false;
			}

		} else {
			Debug.Log ("XML Download");
			PlayerPrefs.SetString ("catalog", www.text);
			PlayerPrefs.Flush ();
			hasConnection = true;
		}
		currentXML = PlayerPrefs.GetString ("catalog");
		// Both a fresh download and the fallback are parsed from the same PlayerPrefs string.
		VideosCatalog videosCatalog = VideosCatalog.LoadFromText(PlayerPrefs.GetString("catalog"));
		
		// Empty the existing list
		EmptyTransform(carouselContent);
		
		// Fill the list
		infoPanel.transform.Find ("Viewport/Content/Text").GetComponent<Text> ().text = videosCatalog.appInfo;

		for (int i = 0; i<videosCatalog.videos.Length; i++) {
			// Each panel is awaited in turn, so panels appear in catalog order and i matches the
			// position.
			yield return StartCoroutine (AddVideoToList (videosCatalog.videos [i], i));


		}

		loadingXML.SetActive (false);

		float t = 0;

		while (t < 1) {

			// Smoothstep easing: t = 0.25 gives 0.15625, which puts the logo at -860 + 860 ×
			// 0.15625 ≈ -725.6; the slide takes about one second.
			logoPos.anchoredPosition = Vector2.Lerp (new Vector2(0, -860), Vector2.zero, t * t * (3 - 2 * t));
			t += Time.deltaTime;

			yield return new WaitForEndOfFrame ();
		}

		// The loop can stop just short of 1, so the final position is set exactly.
		logoPos.anchoredPosition = Vector2.zero;
		infoButton.SetActive (true);
		videos.SetActive (true);

		t = 0;

		while (t < 1) {

			// Keeps the cover's colour and fades only its alpha, from 1 to 0 over about one
			// second.
			blackCover.color = new Color (blackCover.color.r, blackCover.color.g, blackCover.color.b, 1 - t);
			t += Time.deltaTime;

			yield return new WaitForEndOfFrame ();
		}

		blackCover.gameObject.SetActive (false);
		
	}

	/// <summary>
	/// Instantiates a panel under carouselContent and loads its thumbnail from the
	/// persistentDataPath cache, or downloads and caches it. It then fills the texts and wires the
	/// button to open this video.
	/// </summary>
	private IEnumerator AddVideoToList(SingleVideo video, int i) {

		// Instance
		GameObject instance = Instantiate(CachedResources.Load<GameObject>("UIElements/VideoPanel"));
		Transform instanceTransf = instance.transform;
		instanceTransf.SetParent (carouselContent, false);


		
		string id = video.id;
		string title = video.title;
		string pictureUrl = video.picturePath;
		string description = video.description;
		string videoUrl = video.videoPath;
		string videoLength = video.videoLength;
		string videoSize = video.videoSize;
		bool videoStereo = Convert.ToBoolean(video.videoStereo);
		
		
		
		// Picture Sprite
		Texture2D pictureTexture = new Texture2D (4, 4, TextureFormat.ARGB32, false);
		string justFilename = Path.GetFileName (pictureUrl);
		// Path.GetFileName drops folders, so id "7" and a picture path ending "thumb.jpg" give
		// "<persistentDataPath>/7-thumb.jpg"; the id prefix keeps files of different videos apart.
		string localName = Application.persistentDataPath + "/" + Path.GetFileName (id) + "-" + justFilename;

		Debug.Log ("Localname: " + localName);
		
		if (File.Exists (localName) && !ignoreCache) {
			
			WWW wwwCache = new WWW ("file://" + localName);
			
			yield return wwwCache;
			
			wwwCache.LoadImageIntoTexture (pictureTexture);
			Debug.Log ("Thumb loaded from Cache.");
			
		} else {
			
			WWW wwwPicture = new WWW (pictureUrl);
			
			yield return wwwPicture;
			
			if (string.IsNullOrEmpty (wwwPicture.error)) {
				
				wwwPicture.LoadImageIntoTexture (pictureTexture);
				File.WriteAllBytes (localName, wwwPicture.bytes);
				Debug.Log ("Thumb loaded from server and cached");
				
			} else {
				Debug.LogError ("Error: " + wwwPicture.error);
			}
			
		}



		// Passed on to selPictureFitter so the detail picture keeps the thumbnail's shape;
		// 1280×720 gives about 1.78.
		float pictureAspectRatio = pictureTexture.width/(float)pictureTexture.height;
		Sprite picture = ConvertTexture (pictureTexture);

		instanceTransf.name = "VideoPanel" + i;
		instanceTransf.Find ("PictureContainer/Picture").GetComponent<Image>().sprite = picture;
		instanceTransf.Find ("Text/Title").GetComponent<Text>().text = title;
		instanceTransf.Find ("Text/Description").GetComponent<Text>().text = description;
		instanceTransf.Find ("Text/Size").GetComponent<Text>().text = videoSize + " mb";
		instanceTransf.Find ("Text/Length").GetComponent<Text>().text = videoLength;
		
		// The delegate captures this call's locals, so each panel opens its own video.
		instanceTransf.GetComponent<Button>().onClick.AddListener(delegate {
			OpenSingleVideo(title, description, picture, pictureAspectRatio, videoUrl, videoSize, videoStereo, id);
		});
		
		Debug.Log ("Title: " + title);
		Debug.Log ("Picture url: " + pictureUrl);
		Debug.Log ("description: " + description);
		Debug.Log ("Video url: " + videoUrl);
		Debug.Log ("Video Length: " + videoLength);
		Debug.Log ("Video Size: " + videoSize);
		Debug.Log ("----");
	}

	private Sprite ConvertTexture(Texture2D texture) {
		return Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
	}

	public void CloseSingleVideo() {

		selectedVideo.SetActive (false);
	}

	/// <summary>
	/// Stores the selection for the later play, remove and refresh steps. The size is parsed with
	/// the invariant culture, so "12.5" reads as 12.5 under any device locale; text that is not a
	/// number throws a FormatException.
	/// </summary>
	public void OpenSingleVideo(string title, string description, Sprite picture, float aspectRatio, string videoName, string videoSize, bool videoStereo, string id) {

		
		selectedVideo.SetActive (true);

		selTitle.text = title;
		selDescription.text = description;
		selPicture.sprite = picture;
		selPictureFitter.aspectRatio = aspectRatio;
		selVideoPath = videoName;
		selVideoStereo = videoStereo;
		selVideoId = Path.GetFileName (id);
		selVideoSize = Single.Parse(videoSize, System.Globalization.CultureInfo.InvariantCulture);

		RefreshSingleVideo ();
	}

	/// <summary>
	/// Clears the previous mode choice and shows the downloaded or not-downloaded marker from the
	/// cache file. It puts chooseExperience back on screen and parks putHeadphones 1920 units to
	/// the right, the positions MovePanel starts from.
	/// </summary>
	public void RefreshSingleVideo() {

		cardboardMode = false;
		smartphoneMode = false;
		
		string justFilename = Path.GetFileName (selVideoPath);
		string localName = Application.persistentDataPath + "/" + selVideoId + "-" + justFilename;
		
		if (File.Exists (localName) && !ignoreCache) {
			selDownloaded.SetActive (true);
			selNotDownloaded.SetActive (false);

		} else {
			selDownloaded.SetActive (false);
			selNotDownloaded.SetActive (true);

		}
		chooseExperience.anchoredPosition = Vector2.zero;
		putHeadphones.anchoredPosition = Vector2.right * 1920;
	
	}

	public void RemoveVideo() {
		MobileNativeDialog dialog = new MobileNativeDialog ("Confirm", "If you delete the video you'll have to download it again. Are you sure?");
		dialog.OnComplete += OnRemoveComplete;

	}

	/// <summary>
	/// Only YES deletes the cached file of the current selection; NO is logged and other results
	/// are ignored.
	/// </summary>
	public void OnRemoveComplete(MNDialogResult result) {

		switch(result) {

		case MNDialogResult.YES:

			string justFilename = Path.GetFileName (selVideoPath);
			string localName = Application.persistentDataPath + "/" + selVideoId + "-" + justFilename;

			// File.Delete does not throw when the file is already missing.
			File.Delete (localName);
			selDownloaded.SetActive (false);
			selNotDownloaded.SetActive (true);

			break;
		case MNDialogResult.NO:
			Debug.Log ("No button pressed");
			break;
		}
	}

	public void PlaySingleVideo() {


		// Ignores taps during an orientation fade or a connection check, so a second download
		// cannot start in parallel.
		if (switching || checking)
			return;

		StartCoroutine (PlayWithCheck ());

	}

	private IEnumerator PlayWithCheck() {

		// Check if the file exists first        
		string justFilename = Path.GetFileName (selVideoPath);
		string localName = Application.persistentDataPath + "/" + selVideoId + "-" + justFilename;

		// A connection is only needed when the file must be downloaded.
		if (!File.Exists (localName) || ignoreCache) {

			yield return StartCoroutine (CheckConnectionRoutine (false));
			
			if (!hasConnection) {
				
				MobileNativeDialog checkDialog = new MobileNativeDialog ("No connection", "You need internet connection to download the file.", "Retry", "Cancel");
				// OnCheckComplete treats YES as a retry and calls CheckConnection, which starts
				// playback itself if the server answers.
				checkDialog.OnComplete += OnCheckComplete;
				
				yield break;
				
			}
			
		}


		// The fade and the download start together; DownloadVideo waits on switching before it
		// plays.
		StartCoroutine (SwitchOrientation (true));
		downloadRoutine = DownloadVideo();
		StartCoroutine(downloadRoutine);


	}

	public void OnCheckComplete(MNDialogResult result) {
		
		switch(result) {
			
		case MNDialogResult.YES:
			
			CheckConnection ();
			
			break;
		case MNDialogResult.NO:
			Debug.Log ("No button pressed");
			break;
		}
		
	}

	/// <summary>
	/// Returns to portrait, rewinds the player, stops DownloadVideo and disposes an unfinished
	/// request, then refreshes the selection panel. It does nothing while switching, so callers
	/// that must cancel have to wait until switching is false.
	/// </summary>
	public void CancelDownload() {

		if (switching)
			return;

		StartCoroutine (SwitchOrientation (false));
		videoPlayer.Pause ();
		videoPlayer.SeekTo (0.01f);
		StopCoroutine (downloadRoutine);
		if (wwwVideo != null)
			wwwVideo.Dispose ();
		RefreshSingleVideo ();
	}

	/// <summary>
	/// Uses the cached file, or downloads it with a progress bar and writes it to the cache. It
	/// then waits for the orientation switch and a mode choice, loads the file into the player,
	/// counts down three seconds, waits for loading to finish, fades in, sets up the camera for the
	/// chosen mode and plays.
	/// </summary>
	private IEnumerator DownloadVideo() {

		string justFilename = Path.GetFileName (selVideoPath);
		string localName = Application.persistentDataPath + "/" + selVideoId + "-" + justFilename;

		Debug.Log ("Localname: " + localName);
		

		selDownloading.SetActive (true);
		selCountdown.SetActive (false);

		
		if (File.Exists (localName) && !ignoreCache) {
			
			Debug.Log ("Video loaded from Cache.");
			
		} else {
			
			wwwVideo = new WWW (selVideoPath);
			
			while (!wwwVideo.isDone) {
				
				// Progress runs from 0 to 1; 0.437 gives a bar scale of 0.437 and the text "43%".
				float perc = wwwVideo.progress;
				downloadBarFill.localScale = new Vector3(perc, 1,1);
				downloadBarText.text = Mathf.FloorToInt(perc * 100)  + "%";

				yield return new WaitForEndOfFrame ();
				
			}
			yield return wwwVideo;
			
			downloadBarFill.localScale = Vector3.one;
			downloadBarText.text = 100 + "%";

			if (string.IsNullOrEmpty (wwwVideo.error)) {
				
				// The whole video is held in memory as bytes before it is written.
				File.WriteAllBytes (localName, wwwVideo.bytes);
				// The reference is dropped before UnloadUnusedAssets and GC.Collect, so the
				// downloaded bytes can be reclaimed.
				wwwVideo = null;
				yield return new  WaitForEndOfFrame();
				Resources.UnloadUnusedAssets();
				GC.Collect();
				Debug.Log ("Video loaded from server and cached");
				
			} else {
				Debug.LogError ("Error: " + wwwVideo.error);
				MobileNativeMessage errorDownloading = new MobileNativeMessage ("Download Error", "There was an error downloading this video!", "Cancel");
				// CancelDownload returns at once while switching, so the call waits for the fade
				// to end or the cancel would be lost.
				while (switching) {
					yield return new WaitForEndOfFrame();
				}
				CancelDownload ();
				yield break;
			}
			
		}

		selDownloading.SetActive (false);

		// Waits for the fade to finish and for SetCardboardMode or SetSmartphoneMode.
		while (switching || (!smartphoneMode && !cardboardMode)) {
			yield return new WaitForEndOfFrame();
		}

		yield return new WaitForEndOfFrame();

		videoPlayer.videoPath = "file://" + localName;
		yield return new WaitForEndOfFrame ();
		videoPlayer.Load();

		selCountdown.SetActive (true);
		// Starting from 3, CeilToInt shows "3", "2" and "1" for about a second each (t = 2.4 shows
		// "3"); in the last frame, when it reaches 0, the text is blank.
		float t = 3.0f;

		while (t > 0.0f) {
			t -= Time.deltaTime;
			if (Mathf.CeilToInt(t) != 0) {
				selCountdownText.text = Mathf.CeilToInt(t).ToString();
			} else {
				selCountdownText.text = string.Empty;
			}
			

			yield return new WaitForEndOfFrame();
		}

		// Loading can take longer than the countdown, so playback waits for it.
		while (videoPlayer.IsLoading()) {
			yield return new WaitForEndOfFrame();
		}

		yield return new WaitForEndOfFrame ();
		
		horizontalCanvas.SetActive (false);
		// The overlay is at alpha 0 after SwitchOrientation; FadeOut sets it to 1 and fades it
		// away.
		StartCoroutine (FadeOut ());

		// If both modes were set, cardboard wins because it is checked first.
		if (cardboardMode) { 
			cardboardScript.VRModeEnabled = true;
			

			cardboardCamera.SetActive (true);
			cardboardScript.Recenter ();
			smartphoneCamera.SetActive (false);
			
		} else if (smartphoneMode) {
			cardboardScript.VRModeEnabled = false;

			cardboardCamera.SetActive (false);
			smartphoneCamera.SetActive (true);
			smartphoneCanvas.SetActive(true);
			smartphoneScript.enabled = true;
			// The smartphone path turns on RotateCamera and resets it, instead of the cardboard
			// camera.
			smartphoneScript.Reset();
		}

		// The stereo flag from the catalog chooses which sphere shows the video.
		if (selVideoStereo) {
			stereoSphere.SetActive (true);
			sphere.SetActive (false);
		} else {
			stereoSphere.SetActive (false);
			sphere.SetActive (true);
		}
		
		videoPlayer.Play ();
		
	}

	private void OnPlaybackCompleted(MPMP mpmp) {

		CancelDownload ();

	}

	private void OnErrorVideo(MPMP mpmp) {

		MobileNativeMessage errorPlayingVideo = new MobileNativeMessage ("Video Error", "There was an error playing this video!", "Cancel");

	}

	/// <summary>
	/// Starts fully black and fades to clear at one fifth of alphaSpeed, then hides the overlay.
	/// </summary>
	private IEnumerator FadeOut() {

		fadeBlackCanvas.gameObject.SetActive (true);
		float t = 1;

		while (t > 0) {
			fadeBlackCanvas.alpha = t;
			t -= Time.deltaTime * alphaSpeed * 0.2f;
			yield return new WaitForEndOfFrame ();
		}

		fadeBlackCanvas.alpha = 0;
		fadeBlackCanvas.gameObject.SetActive (false);

	}

	/// <summary>
	/// Sets only its own flag, so DownloadVideo's wait ends and the headphone hint for cardboard
	/// shows.
	/// </summary>
	public void SetCardboardMode() {
		cardboardMode = true;
		headphoneCardboard.SetActive (true);
		headphoneSmartphone.SetActive (false);

		StartCoroutine (MovePanel ());
	}

	public void SetSmartphoneMode() {
		smartphoneMode = true;
		headphoneCardboard.SetActive (false);
		headphoneSmartphone.SetActive (true);

		StartCoroutine (MovePanel ());
	}

	/// <summary>
	/// Slides chooseExperience from 0 to -1920 and putHeadphones from 1920 to 0 with smoothstep
	/// easing over about one second.
	/// </summary>
	private IEnumerator MovePanel() {

		float t = 0;

		while (t < 1) {

			float smoothT = t * t * (3 - 2 * t);

			chooseExperience.anchoredPosition = Vector2.right * Mathf.Lerp (0, -1920, smoothT);
			putHeadphones.anchoredPosition = Vector2.right * Mathf.Lerp (1920, 0, smoothT);

			t += Time.deltaTime;

			yield return new WaitForEndOfFrame();
		}

	}

	/// <summary>
	/// Fades to black, changes orientation, holds for one second, swaps the canvases and fades
	/// back, with switching set the whole time. Going to portrait also turns off VR and the
	/// smartphone controls and shows the vertical canvas.
	/// </summary>
	private IEnumerator SwitchOrientation(bool toLandscape) {

		switching = true;

		fadeBlackCanvas.gameObject.SetActive (true);
		float t = 0;

		while (t < 1) {

			fadeBlackCanvas.alpha = t;
			t += Time.deltaTime * alphaSpeed;

			yield return new WaitForEndOfFrame();
		}

		fadeBlackCanvas.alpha = 1;

		yield return new WaitForEndOfFrame ();

		if (toLandscape) {
			Screen.orientation = ScreenOrientation.LandscapeRight;
			// Width and height are swapped because the screen turns by 90 degrees.
			Screen.SetResolution (Screen.height, Screen.width, true);

		} else {
			Screen.orientation = ScreenOrientation.Portrait;
			Screen.SetResolution (Screen.height, Screen.width, true);
			verticalCanvas.SetActive(true);
			horizontalCanvas.SetActive (false);

			cardboardScript.VRModeEnabled = false;
			cardboardCamera.SetActive (false);
			smartphoneCanvas.SetActive(false);
			smartphoneScript.enabled = false;
			smartphoneCamera.SetActive (true);
			
		}

		// Holds the black screen for one second before the canvases swap and the fade back begins.
		yield return new WaitForSeconds (1);

		
		if (toLandscape) {
			verticalCanvas.SetActive(false);
			horizontalCanvas.SetActive (true);
		}

		t = 1;

		while (t > 0) {
			
			fadeBlackCanvas.alpha = t;
			t -= Time.deltaTime * alphaSpeed;
			
			yield return new WaitForEndOfFrame();
		}

		fadeBlackCanvas.alpha = 0;
		fadeBlackCanvas.gameObject.SetActive (false);

		switching = false;
	}


	void Update() {

		// Reacts to the Escape key, or to the Cardboard back button while the VR camera is active.
		if (Input.GetKeyDown (KeyCode.Escape) || (cardboardCamera.activeInHierarchy && Cardboard.SDK.BackButtonPressed)) {

			// Stops playback first. Then the back action closes the detail panel if it is open, or
			// asks whether to quit from the list.
			if (videoPlayer.IsPlaying ()) {
				CancelDownload ();
			}

			if (selectedVideo.activeInHierarchy) {
				CloseSingleVideo ();
			} else if (videos.activeInHierarchy) {
				MobileNativeDialog dialog = new MobileNativeDialog ("Close", "Do you want to close the application?");
				dialog.OnComplete += OnExitComplete;
			}
					
		}
	}

	/// <summary>
	/// Only YES quits the application.
	/// </summary>
	public void OnExitComplete(MNDialogResult result) {

		switch(result) {

		case MNDialogResult.YES:
			
			Application.Quit();
			
			break;
		case MNDialogResult.NO:
			Debug.Log ("No button pressed");
			break;
		}

	}

	public void OpenCloseInfo() {
		infoPanel.SetActive (!infoPanel.activeInHierarchy);
	}


}
