// Stand-in for the MPMP native video player plugin (a renderer): nothing is drawn; Load reads the video's length
// with TagLibSharp and playback advances with game time.
using System;
using UnityEngine;
using talvirel;

public class MPMP : MonoBehaviour {
	public string videoPath;
	public event Action<MPMP> OnError;
	public event Action<MPMP> OnPlaybackCompleted;
	float length, position;
	bool playing;

	// Opens the file:// path at once; a missing file or one with no video raises OnError.
	public void Load() {
		playing = false;
		position = length = 0;
		try {
			using (TagLib.File file = TagLib.File.Create(new Uri(videoPath).LocalPath)) {
				if ((file.Properties.MediaTypes & TagLib.MediaTypes.Video) == 0) throw new FormatException("No video in " + videoPath);
				length = (float)file.Properties.Duration.TotalSeconds;
			}
		} catch (Exception e) {
			Debug.LogError(e.Message);
			if (OnError != null) OnError(this);
		}
	}

	public bool IsLoading() {
		return false;
	}

	public void Play() {
		playing = true;
	}

	public void Pause() {
		playing = false;
	}

	public void SeekTo(float position) {
		this.position = position;
	}

	public bool IsPlaying() {
		return playing;
	}

	void Update() {
		if (!playing) return;
		position += Time.deltaTime;
		if (position >= length) {
			playing = false;
			if (OnPlaybackCompleted != null) OnPlaybackCompleted(this);
		}
	}

	// Maps the mesh's UVs onto that half of the video frame.
	public static void Set_VR_UV(MeshFilter meshFilter, VRVideoMode mode) {
		Vector2[] uv = meshFilter.mesh.uv;
		for (int i = 0; i < uv.Length; i++) {
			if (mode == VRVideoMode.LEFT || mode == VRVideoMode.RIGHT)
				uv[i].x = uv[i].x * 0.5f + (mode == VRVideoMode.RIGHT ? 0.5f : 0);
			else
				uv[i].y = uv[i].y * 0.5f + (mode == VRVideoMode.TOP ? 0.5f : 0);
		}
		meshFilter.mesh.uv = uv;
	}
}
