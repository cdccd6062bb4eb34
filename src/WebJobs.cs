using System;
using System.Collections.Concurrent;
using System.Net.Http;
using System.Threading.Tasks;

/// <summary>
/// HTTP requests run off the main thread; Tick (from ECGameInst.Update) hands each finished one to
/// its done(ok, body) on the main thread, the only one that touches Lua.
/// </summary>
public static class WebJobs
{
	static readonly HttpClient client = new HttpClient();
	static readonly ConcurrentQueue<Action> finished = new ConcurrentQueue<Action>();

	public static void Get(string url, Action<bool, byte[]> done)
	{
		Run(() => client.GetAsync(url), done);
	}

	public static void Post(string url, byte[] body, Action<bool, byte[]> done)
	{
		Run(() => client.PostAsync(url, new ByteArrayContent(body)), done);
	}

	// ok is a 2xx reply; body is the reply's body, null when no reply came.
	static void Run(Func<Task<HttpResponseMessage>> send, Action<bool, byte[]> done)
	{
		Task.Run(async () =>
		{
			bool ok = false;
			byte[] body = null;
			try
			{
				using (HttpResponseMessage reply = await send())
				{
					body = await reply.Content.ReadAsByteArrayAsync();
					ok = reply.IsSuccessStatusCode;
				}
			}
			catch (Exception) { }
			finished.Enqueue(() => done(ok, body));
		});
	}

	public static void Tick()
	{
		Action done;
		while (finished.TryDequeue(out done))
			done();
	}
}
