using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;

namespace Castle.Threading {
	/// <summary>
	/// Sends a connection's packets over HTTP one after another on its own background thread: each is
	/// POSTed with its message as JSON. Its reply fields and status are filled in, then its OnReply
	/// handlers run on this thread.
	/// </summary>
	public class cmPacketWorker {
		private const int TimeoutSeconds = 15;

		private readonly cmPacketQueue queue = new cmPacketQueue();
		private readonly SemaphoreSlim signal = new SemaphoreSlim(0);
		private readonly object startLock = new object();
		private Thread thread = null;
		private volatile bool running = false;
		private HttpClient client = null;
		private string proxyServer = string.Empty;

		public cmPacketWorker() { }

		/// <summary>
		/// "host:port" or a URL of an HTTP proxy; empty for none. Takes effect for the next packet.
		/// </summary>
		public string ProxyServer {
			get { return proxyServer; }
			set {
				lock (startLock) {
					proxyServer = value ?? string.Empty;
					client = null;
				}
			}
		}

		public void send(cmPacket packet) {
			lock (startLock) {
				if (thread == null) {
					running = true;
					thread = new Thread(run);
					thread.IsBackground = true;
					thread.Name = "cmPacketWorker";
					thread.Start();
				}
			}
			queue.enqueue(packet);
			signal.Release();
		}

		/// <summary>
		/// Drops the waiting packets and ends the thread after the packet in progress.
		/// </summary>
		public void stop() {
			running = false;
			queue.clear();
			signal.Release();
		}

		private void run() {
			while (running) {
				signal.Wait();
				while (running && queue.Count > 0) process(queue.dequeue());
			}
		}

		private HttpClient Client {
			get {
				lock (startLock) {
					if (client == null) {
						HttpClientHandler handler = new HttpClientHandler();
						if (proxyServer != string.Empty) {
							handler.Proxy = new WebProxy(proxyServer);
							handler.UseProxy = true;
						}
						client = new HttpClient(handler);
						client.Timeout = TimeSpan.FromSeconds(TimeoutSeconds);
					}
					return client;
				}
			}
		}

		private void process(cmPacket packet) {
			packet.Status = cmPacket.STATUS.SENDING;
			try {
				HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, packet.getCompleteURL());
				request.Content = new StringContent(packet.SendMessage, Encoding.UTF8, "application/json");
				using (HttpResponseMessage response = Client.Send(request)) {
					packet.ReplyStatusCode = ((int)response.StatusCode).ToString();
					packet.ReplyStatus = response.ReasonPhrase ?? string.Empty;
					using (StreamReader reader = new StreamReader(response.Content.ReadAsStream())) {
						packet.ReplyMessage = reader.ReadToEnd();
					}
					packet.Status = response.IsSuccessStatusCode ? cmPacket.STATUS.SUCCESS : cmPacket.STATUS.FAILED;
				}
			} catch (Exception e) {
				packet.ReplyException = e;
				packet.Status = cmPacket.STATUS.FAILED;
			}
			// A failing reply handler is logged; the worker goes on with the next packet.
			try {
				packet.sendOnReplyEvent();
			} catch (Exception e) {
				UnityEngine.Debug.LogException(e);
			}
		}
	}
}
