// Stand-in for Unity's WWW (UnityEngine.dll): the transfer of an http(s):// or file:// URL, done in the background.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using StbImageSharp;

namespace UnityEngine {

	public class WWW : IDisposable {
		static readonly HttpClient client = new HttpClient();
		readonly CancellationTokenSource cancel = new CancellationTokenSource();
		volatile bool done;

		public float progress { get; private set; }
		public string error { get; private set; }
		public byte[] bytes { get; private set; }
		public bool isDone { get { return done; } }
		public string text { get { return bytes == null ? "" : Encoding.UTF8.GetString(bytes); } }

		public WWW(string url) {
			new Thread(() => Fetch(url)) { IsBackground = true }.Start();
		}

		void Fetch(string url) {
			try {
				if (url.StartsWith("file://")) {
					bytes = File.ReadAllBytes(new Uri(url).LocalPath);
				} else {
					using HttpResponseMessage response = client.Send(new HttpRequestMessage(HttpMethod.Get, url), HttpCompletionOption.ResponseHeadersRead, cancel.Token);
					response.EnsureSuccessStatusCode();
					Stream stream = response.Content.ReadAsStream(cancel.Token);
					MemoryStream received = new MemoryStream();
					byte[] buffer = new byte[16384];
					int count;
					while ((count = stream.Read(buffer)) > 0 && !cancel.IsCancellationRequested) {
						received.Write(buffer, 0, count);
						progress = received.Length / (float)(response.Content.Headers.ContentLength ?? received.Length * 2);
					}
					bytes = received.ToArray();
				}
				progress = 1;
			} catch (Exception e) {
				error = e.Message;
			}
			done = true;
		}

		public void Dispose() {
			cancel.Cancel();
		}

		// Decodes the PNG or JPEG received and gives the texture its size.
		public void LoadImageIntoTexture(Texture2D texture) {
			// Only the size is kept, with no pixels, where Unity fills the texture with the image.
			ImageResult image = ImageResult.FromMemory(bytes, ColorComponents.RedGreenBlueAlpha);
			texture.width = image.Width;
			texture.height = image.Height;
		}
	}
}
