/*
 * Drives the example app's whole scene frame by frame and checks what a user would see: the
 * catalog list, a video's page, downloads, playback modes, dialogs and the back key. The
 * constructor gives each test its own server folder and data folder, and Dispose deletes both.
 * Each test calls Start, then steps the loop through Until, Click and Escape. Until fails with the
 * captured console text as its message. Popups are detected only by the "[Popup]" lines they
 * print, and dialogs are answered through MNP.Answer.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Jobs 1–10 through the example's scene, against the sample server copied to a folder and read by file:// URLs.
public class JobTests : IDisposable {
	readonly string server = Directory.CreateTempSubdirectory().FullName + "/";
	/// <summary>
	/// Collects everything printed during the test, for Shown(string) and for the message of a
	/// failed Until.
	/// </summary>
	readonly StringWriter console = new StringWriter();
	XMLController app;

	public JobTests() {
		// A fresh data folder per test, so no test sees downloads or a cached catalog left by
		// another.
		Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
		Application.quitting = false;
		MNP.open = null;
		Console.SetOut(console);
		foreach (string file in Directory.GetFiles("server", "*", SearchOption.AllDirectories)) {
			// Substring(7) drops the leading "server" and its separator, e.g.
			// "server/videos/forest.mp4" becomes "videos/forest.mp4" under the temp folder.
			Directory.CreateDirectory(Path.GetDirectoryName(server + file.Substring(7)));
			File.Copy(file, server + file.Substring(7));
		}
		VideosCatalog catalog = VideosCatalog.Load("server/catalog.xml");
		foreach (SingleVideo video in catalog.videos) {
			// Points every picture and video URL at the copied files, so no HTTP server has to
			// run.
			video.picturePath = video.picturePath.Replace("http://localhost:8000/", "file://" + server);
			video.videoPath = video.videoPath.Replace("http://localhost:8000/", "file://" + server);
		}
		catalog.Save(server + "catalog.xml");
	}

	public void Dispose() {
		Directory.Delete(server, true);
		Directory.Delete(Application.persistentDataPath, true);
	}

	void Start() {
		// Clearing the loop first lets a test call Start twice and get a fresh scene over the same
		// data folder.
		PlayerLoop.Clear();
		app = Program.BuildScene("file://" + server);
		Until(() => app.videos.activeInHierarchy || Shown("No Connection"));
	}

	void Until(Func<bool> condition) {
		// At least one frame: the scene is all active until its first.
		int frame = 0;
		do {
			PlayerLoop.Step(0.1f);
			Thread.Sleep(5);
		} while (!condition() && frame++ < 500);
		Assert.True(condition(), console.ToString());
	}

	void Click(string button) {
		Until(() => GameObject.Find(button) != null);
		// Invokes the listeners directly, so the button only has to exist, not be hit by a
		// pointer.
		GameObject.Find(button).GetComponent<Button>().onClick.Invoke();
	}

	void Escape() {
		Input.keysDown.Add(KeyCode.Escape);
		PlayerLoop.Step(0.1f);
	}

	bool Shown(string popup) {
		// Substring match over the whole log: once a popup has appeared it counts as shown for the
		// rest of the test, and the match is case-sensitive.
		return console.ToString().Contains("[Popup] " + popup);
	}

	bool Shown(GameObject shown) {
		return shown.activeInHierarchy;
	}

	GameObject Page(string path) {
		return app.selectedVideo.transform.Find(path).gameObject;
	}

	string Local(string file) {
		// Downloaded videos are expected here, e.g. "forest-forest.mp4".
		return Path.Combine(Application.persistentDataPath, file);
	}

	void Play(string panel, string mode) {
		Click(panel);
		Click("PlaySingleVideo");
		Click(mode);
		Until(() => app.videoPlayer.IsPlaying());
	}

	// Back in portrait, once the switch is over.
	void Back() {
		Until(() => Shown(app.verticalCanvas) && !Shown(app.fadeBlackCanvas.gameObject));
	}

	Image Thumbnail(int i) {
		return app.videos.transform.Find("Viewport/Content/VideoPanel" + i + "/PictureContainer/Picture").GetComponent<Image>();
	}

	[Fact]
	public void TheCatalogLoadsWithThumbnailsAndInfo() {
		Start();
		Transform panel = app.videos.transform.Find("Viewport/Content/VideoPanel1");
		Assert.Equal(3, panel.parent.Cast<Transform>().Count());
		Assert.Equal("Mountains", panel.Find("Text/Title").GetComponent<Text>().text);
		Assert.Equal("1 mb", panel.Find("Text/Size").GetComponent<Text>().text);
		Assert.Equal(120, Thumbnail(1).sprite.texture.width);
		Assert.StartsWith("360 videos", app.infoPanel.transform.Find("Viewport/Content/Text").GetComponent<Text>().text);
		Assert.True(app.hasConnection);
		Until(() => !Shown(app.verticalCanvas.transform.Find("BlackCover").gameObject));
	}

	[Fact]
	public void OfflineTheKeptCatalogAndThumbnailsLoad() {
		// The first Start must run online so the catalog and thumbnail get kept locally before the
		// server copies are deleted.
		Start();
		File.Delete(server + "catalog.xml");
		File.Delete(server + "thumbs/mountains.png");
		Start();
		Assert.True(Shown(app.videos));
		Assert.False(app.hasConnection);
		Assert.Equal(120, Thumbnail(1).sprite.texture.width);
	}

	[Fact]
	public void FirstUseOfflineAsksToReconnect() {
		File.Move(server + "catalog.xml", server + "kept.xml");
		Start();
		Assert.True(Shown("No Connection"));
		// The catalog is put back before YES, so the retry finds it.
		File.Move(server + "kept.xml", server + "catalog.xml");
		MNP.Answer(MNDialogResult.YES);
		Until(() => Shown(app.videos));
	}

	[Fact]
	public void ResetHidesTheLoaderAndShowsTheList() {
		// With no catalog the app starts without a connection, which Reset has to recover from.
		File.Delete(server + "catalog.xml");
		Start();
		Click("Reset");
		Assert.False(Shown(app.loadingXML));
		Assert.True(Shown(app.videos));
	}

	[Fact]
	public void InfoOpensAndCloses() {
		Start();
		Click("infoButton");
		Assert.True(Shown(app.infoPanel));
		Click("infoButton");
		Assert.False(Shown(app.infoPanel));
	}

	[Fact]
	public void AVideosPageShowsItsTextsAndPicture() {
		Start();
		Click("VideoPanel1");
		Assert.Equal("Peaks side by side (stereo).", Page("Text/Description").GetComponent<Text>().text);
		// 120 / 90 is the width over the height of the picture, about 1.333.
		Assert.Equal(120 / 90f, Page("PictureContainer/Picture").GetComponent<AspectRatioFitter>().aspectRatio);
		Assert.True(Shown(Page("Text/NotDownloaded")) && !Shown(Page("Text/Downloaded")));
		Click("CloseSingleVideo");
		Assert.False(Shown(app.selectedVideo));
	}

	[Fact]
	public void AVideoDownloadsAndPlaysOnThePhoneToItsEnd() {
		Start();
		Play("VideoPanel0", "SetSmartphoneMode");
		Assert.Equal(ScreenOrientation.LandscapeRight, Screen.orientation);
		Assert.True(File.Exists(Local("forest-forest.mp4")));
		Assert.True(Shown(app.smartphoneCanvas) && app.smartphoneCamera.GetComponent<RotateCamera>().enabled && !Shown(app.cardboardCamera));
		Assert.True(Shown(app.sphere) && !Shown(app.stereoSphere));
		Back();
		Assert.Equal(ScreenOrientation.Portrait, Screen.orientation);
		Assert.True(Shown(Page("Text/Downloaded")));
	}

	[Fact]
	public void AStereoVideoPlaysInCardboardAndOnceDownloadedNeedsNoConnection() {
		Start();
		Play("VideoPanel1", "SetCardboardMode");
		Assert.True(app.cardboardScript.VRModeEnabled && Shown(app.cardboardCamera) && !Shown(app.smartphoneCamera));
		Assert.True(Shown(app.stereoSphere) && !Shown(app.sphere));
		Back();
		// With both the connection check and the server video gone, only the local copy can let
		// this second play succeed.
		File.Delete(server + "checkconnection.html");
		File.Delete(server + "videos/mountains.mp4");
		Play("VideoPanel1", "SetSmartphoneMode");
	}

	[Fact]
	public void OfflinePlayOffersRetryWhichGoesOnOnceConnected() {
		Start();
		// Hiding checkconnection.html makes the connection check fail while the catalog is already
		// loaded.
		File.Move(server + "checkconnection.html", server + "kept.html");
		Click("VideoPanel0");
		Click("PlaySingleVideo");
		// Lower-case "connection", which keeps it apart from the startup "No Connection" popup in
		// the shared log.
		Until(() => Shown("No connection"));
		MNP.Answer(MNDialogResult.NO);
		// Three simulated seconds after NO, to show that playback does not start anyway.
		for (int frame = 0; frame < 30; frame++) PlayerLoop.Step(0.1f);
		Assert.False(Shown(app.horizontalCanvas));
		Click("PlaySingleVideo");
		// The file is only restored once the dialog is open, so that the retry, not the first
		// check, is what succeeds.
		Until(() => MNP.open != null);
		File.Move(server + "kept.html", server + "checkconnection.html");
		MNP.Answer(MNDialogResult.YES);
		Until(() => Shown(app.horizontalCanvas));
	}

	[Fact]
	public void CancelAndTheBackKeyWhilePlayingComeBackToThePage() {
		Start();
		Click("VideoPanel0");
		Click("PlaySingleVideo");
		// Cancel is clicked only once the landscape canvas is up and the fade is over.
		Until(() => Shown(app.horizontalCanvas) && !Shown(app.fadeBlackCanvas.gameObject));
		Click("CancelDownload");
		Back();
		Assert.True(Shown(app.selectedVideo) && Screen.orientation == ScreenOrientation.Portrait);
		Play("VideoPanel0", "SetSmartphoneMode");
		Escape();
		Assert.False(app.videoPlayer.IsPlaying());
		Back();
		Assert.False(Shown(app.smartphoneCanvas));
	}

	[Fact]
	public void AFileThatIsNoVideoGivesVideoError() {
		Start();
		// The third catalog entry, "broken", whose file is not a playable video.
		Click("VideoPanel2");
		Click("PlaySingleVideo");
		Click("SetSmartphoneMode");
		Until(() => Shown("Video Error"));
	}

	[Fact]
	public void AFailedDownloadSaysSoAndComesBackToThePage() {
		Start();
		// The download fails after the page is already reachable from the list.
		File.Delete(server + "videos/forest.mp4");
		Click("VideoPanel0");
		Click("PlaySingleVideo");
		Until(() => Shown("Download Error"));
		Back();
		Assert.True(Shown(Page("Text/NotDownloaded")) && app.videoPlayer.videoPath == null);
	}

	[Fact]
	public void RemoveDeletesTheVideoOnlyOnYes() {
		Start();
		Play("VideoPanel0", "SetSmartphoneMode");
		Back();
		Click("RemoveVideo");
		MNP.Answer(MNDialogResult.NO);
		Assert.True(File.Exists(Local("forest-forest.mp4")));
		Click("RemoveVideo");
		MNP.Answer(MNDialogResult.YES);
		Assert.False(File.Exists(Local("forest-forest.mp4")));
		Assert.True(Shown(Page("Text/NotDownloaded")) && !Shown(Page("Text/Downloaded")));
	}

	[Fact]
	public void TheBackKeyClosesThePageThenAsksToQuit() {
		Start();
		Click("VideoPanel0");
		Escape();
		Assert.False(Shown(app.selectedVideo));
		// The first back key closes the page without asking to quit.
		Assert.False(Shown("Close"));
		Escape();
		MNP.Answer(MNDialogResult.NO);
		Assert.False(Application.quitting);
		Escape();
		MNP.Answer(MNDialogResult.YES);
		Assert.True(Application.quitting);
	}
}
