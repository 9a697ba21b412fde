/*
 * Unit tests for the example's single scripts and for the catalog, driven through the same stubbed
 * engine without building the scene. The constructor clears the loop so that only the objects a
 * test creates get updated. The camera, spinner and eye-setup tests each set input or fields, step
 * once, and check transforms, UVs or the camera. The catalog test round-trips the server's XML
 * through a temp file, and the resource test checks that load results are cached, misses included.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using talvirel;
using Xunit;

// The engine's state is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ScriptTests {

	public ScriptTests() {
		// Without this, components left by earlier tests would keep updating during each step.
		PlayerLoop.Clear();
	}

	[Fact]
	public void RotateCameraTurnsWithTheMouseOrTheFinger() {
		RotateCamera camera = new GameObject("camera").AddComponent<RotateCamera>();
		camera.YSensitivity = 3;
		Input.mouseButton = true;
		Input.mouseDelta = new Vector2(1, 2);
		PlayerLoop.Step(0.1f);
		// Mouse drag: pitch 6 is delta y 2 times YSensitivity 3, and yaw 2 comes from delta x 1.
		Assert.Equal(new Vector3(6, 2, 0), camera.transform.localEulerAngles);
		Input.mouseButton = true;
		Input.touches = new[] { new Touch { deltaPosition = new Vector2(4, 5) } };
		PlayerLoop.Step(0.1f);
		// A touch takes over from the mouse: pitch rises by 5 and yaw falls by 4, from (6, 2) to
		// (11, -2).
		Assert.Equal(new Vector3(11, -2, 0), camera.transform.localEulerAngles);
		Input.mouseDelta = new Vector2(1, 2);
		PlayerLoop.Step(0.1f);
		// mouseButton is not set again before this step, and the camera stays at (11, -2).
		Assert.Equal(new Vector3(11, -2, 0), camera.transform.localEulerAngles);
	}

	[Fact]
	public void RotateCameraSmoothsTowardsTheDragAndResetLooksAhead() {
		RotateCamera camera = new GameObject("camera").AddComponent<RotateCamera>();
		Input.mouseButton = true;
		Input.mouseDelta = new Vector2(5, 0);
		PlayerLoop.Step(0.1f);
		camera.Reset();
		// Reset brings all three angles back to zero after a drag.
		Assert.Equal(Vector3.zero, camera.transform.localEulerAngles);
		camera.smooth = true;
		Input.mouseButton = true;
		Input.mouseDelta = new Vector2(0, 5);
		PlayerLoop.Step(0.1f);
		Assert.Equal(5, camera.transform.localEulerAngles.x, 3);
		// Dragged below the horizon: halfway from 5 degrees up to 10 down, not the long way round.
		Input.mouseButton = true;
		Input.mouseDelta = new Vector2(0, -10);
		PlayerLoop.Step(0.1f);
		Assert.Equal(357.5f, camera.transform.localEulerAngles.x, 3);
		Assert.Equal(0, camera.transform.localEulerAngles.y, 3);
	}

	[Fact]
	public void LoadingAnimationTurnsAtItsSpeed() {
		LoadingAnimation spinner = new GameObject("spinner").AddComponent<LoadingAnimation>();
		PlayerLoop.Step(0.1f);
		float angle = spinner.transform.localEulerAngles.z;
		PlayerLoop.Step(0.5f);
		// 5 degrees in a 0.5 s step, i.e. 10 degrees per second. The first step only gives a
		// starting angle.
		Assert.Equal(angle + 5, spinner.transform.localEulerAngles.z, 3);
	}

	[Theory]
	[InlineData(VRVideoMode.RIGHT, 0.5f, 1, 0, 1, 0.5f, 0, 0.5f, 1)]
	[InlineData(VRVideoMode.TOP, 0, 1, 0.5f, 1, 0, 0.5f, 1, 0.5f)]
	public void AnEyeShowsItsHalfOfTheFrameOnItsHalfOfTheScreen(VRVideoMode mode, float u0, float u1, float v0, float v1, float x, float y, float width, float height) {
		GameObject eye = new GameObject("eye") { layer = 9 };
		// Corner UVs (0, 0) and (1, 1), so the remapped range can be read straight off the mesh.
		eye.AddComponent<MeshFilter>().mesh.uv = new[] { new Vector2(0, 0), new Vector2(1, 1) };
		MPMP_VR_Setup setup = eye.AddComponent<MPMP_VR_Setup>();
		setup.vrMode = mode;
		setup.vrCamera = new GameObject("camera").AddComponent<Camera>();
		PlayerLoop.Step(0.1f);
		Assert.Equal(new[] { new Vector2(u0, v0), new Vector2(u1, v1) }, eye.GetComponent<MeshFilter>().mesh.uv);
		Assert.Equal(new Rect(x, y, width, height), setup.vrCamera.rect);
		// The camera sees only the eye's own layer: 1 << 9 is 512.
		Assert.Equal(1 << 9, setup.vrCamera.cullingMask);
	}

	[Fact]
	public void TheCatalogReadsTheServersFormAndSavesAndLoadsIt() {
		VideosCatalog catalog = VideosCatalog.LoadFromText(File.ReadAllText("server/catalog.xml"));
		Assert.Equal(new[] { "forest", "mountains", "broken" }, Array.ConvertAll(catalog.videos, v => v.id));
		Assert.Equal("Mountains", catalog.videos[1].title);
		Assert.Equal("true", catalog.videos[1].videoStereo);
		string path = Path.GetTempFileName();
		catalog.Save(path);
		Assert.Equal(catalog.appInfo, VideosCatalog.Load(path).appInfo);
		// Saving keeps the URLs as the server file wrote them.
		Assert.Equal("http://localhost:8000/videos/forest.mp4", VideosCatalog.Load(path).videos[0].videoPath);
		File.Delete(path);
		// After the delete, loading the same path throws.
		Assert.Throws<FileNotFoundException>(() => VideosCatalog.Load(path));
	}

	[Fact]
	public void CachedResourcesLoadsAPathOnceAndKeepsAMissingOneMissing() {
		GameObject panel = CachedResources.Load<GameObject>("UIElements/VideoPanel");
		Assert.NotNull(panel.GetComponent<Button>());
		Assert.NotNull(panel.transform.Find("Text/Length").GetComponent<Text>());
		Assert.Same(panel, CachedResources.Load<GameObject>("UIElements/VideoPanel"));
		Assert.Null(CachedResources.Load<GameObject>("UIElements/Later"));
		string later = Path.Combine(AppContext.BaseDirectory, "Resources/UIElements/Later.prefab");
		File.Copy(Path.Combine(AppContext.BaseDirectory, "Resources/UIElements/VideoPanel.prefab"), later);
		try {
			// The earlier miss stays cached, so the prefab copied in afterwards is still not
			// found.
			Assert.Null(CachedResources.Load<GameObject>("UIElements/Later"));
		} finally {
			File.Delete(later);
		}
	}
}
