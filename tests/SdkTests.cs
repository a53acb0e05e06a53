// The phone SDK: a paid purchase, and GameMain's ad trigger GET against this machine.
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

public class SdkTests : GameTest
{
    [Fact]
    public void A_paid_purchase_unlocks_the_skin_whose_id_is_the_pay_code()
    {
        // Paid is set before any purchase, so the SDK answers the unlock below as a paid purchase;
        // the assertions check the unlock in PlayerPrefs, in Player.isSkinLock and in the log line
        // for pay code 2.
        PhoneSdk.SdkActivity.Paid = true;
        Boot();
        Click("LoginUI/Panel/skinBtn");
        // The drag moves the skin list along so that the unlock button acts on skin index 2, the
        // same number the log reports as the pay code.
        host.Drag("SkinUI/Panel/Center/Scroll View", -1200, 0);
        Click("SkinUI/Panel/Center/unlockBtn");
        Assert.Equal(1, PlayerPrefs.GetInt("SkinLocked2"));
        Assert.Equal(1, Player.isSkinLock[2]);
        Assert.True(Shown("SkinUI/Panel/Center/useBtn"));
        Assert.Contains("[PhoneSdk] purchase of 2: paid", logs);
    }

    /// <summary>
    /// Steps the engine one frame at a time until a log line starts with the given text, giving up
    /// after ten seconds of wall-clock time; a timeout does not throw, so the assertion that
    /// follows reports the failure.
    /// </summary>
    void WaitForLog(string start)
    {
        var clock = Stopwatch.StartNew();
        while (!logs.Exists(l => l.StartsWith(start)) && clock.ElapsedMilliseconds < 10000) Engine.Step(Host.FrameTime);
    }

    static int FreePort()
    {
        // Port 0 makes the operating system pick an unused loopback port; stopping the listener at
        // once leaves that port free for the HTTP listener, or closed so that connections to it
        // are refused.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    [Fact]
    public void The_ad_trigger_logs_the_answer_of_its_server()
    {
        int port = FreePort();
        using var server = new HttpListener();
        server.Prefixes.Add("http://127.0.0.1:" + port + "/");
        server.Start();
        // The server answers only the first request and echoes its query string, so the expected
        // log text "trigger ?int=5" shows that the query reached the server unchanged.
        Task.Run(async () =>
        {
            HttpListenerContext context = await server.GetContextAsync();
            byte[] body = Encoding.UTF8.GetBytes("trigger " + context.Request.Url.Query);
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        });
        Boot();
        GameMain.Get().adTriggerUrl = "http://127.0.0.1:" + port + "/?int=5";
        GameMain.Get().GetAdTrigger();
        WaitForLog("trigger");
        Assert.Contains("trigger ?int=5", logs);
    }

    [Fact]
    public void The_ad_trigger_logs_the_error_when_nothing_answers()
    {
        Boot();
        // Nothing listens on this fresh port, so the request is expected to fail with a refused
        // connection.
        GameMain.Get().adTriggerUrl = "http://127.0.0.1:" + FreePort() + "/?int=5";
        // Marks where this test's log lines begin, so the refusal is searched for only among lines
        // logged after the call.
        int before = logs.Count;
        GameMain.Get().GetAdTrigger();
        WaitForLog("Connection refused");
        Assert.Contains(logs.GetRange(before, logs.Count - before), l => l.Contains("refused"));
    }
}
