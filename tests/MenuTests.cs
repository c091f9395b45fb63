/*
 * Exercises the menu-side scripts. Each test either registers scenes with Engine.AddScene or
 * builds one with Scene, wires components by hand with Add and Obj, and drives them with taps,
 * single frames and timed runs. It then asserts on UI text, active flags, PlayerPrefs keys and
 * static state. Menu builds the menu object whose message, coins and price texts the store and
 * rate tests read back. Logged captures whatever a call writes to standard error, so outcomes that
 * only appear in the log can be asserted. Tests with a second launch call Fresh between phases
 * before rebuilding.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>Store, ads, leaderboard, rate and panels, internet check.</summary>
public class MenuTests : GameTest
{
    /// <summary>
    /// Builds the intro menu, tagged IntroManager, with message and coins texts and four price
    /// texts; the store test expects exactly four prices to be filled in.
    /// </summary>
    static MazeMapManager Menu()
    {
        var menu = Add<MazeMapManager>("Menu");
        menu.tag = "IntroManager";
        menu.MssgTxt = Add<Text>("Message");
        menu.CoinsTxt = Add<Text>("Coins");
        menu.Prices = Enumerable.Range(0, 4).Select(i => Add<Text>("Price")).ToArray();
        return menu;
    }

    /// <summary>
    /// Swaps Console.Error for a StringWriter while act runs, puts the previous writer back, and
    /// returns everything act wrote.
    /// </summary>
    internal static string Logged(Action act)
    {
        var log = new StringWriter();
        var was = Console.Error;
        Console.SetError(log);
        act();
        Console.SetError(was);
        return log.ToString();
    }

    [Fact]
    public void Store_ShowsPrices_RefusesPurchases_AndAProcessedOneAddsCoinsOrRemovesAds()
    {
        MazeMapManager menu = null;
        Purchaser store = null;
        Level3D level = null;
        BuyStore3D open = null, back = null;
        // The intro scene holds the menu with a hidden store dialog and a store wired to that
        // menu. The level scene wires its own store to the level manager, and adds an open-store
        // button and a back-to-menu button.
        Engine.AddScene("Intro", () =>
        {
            menu = Menu();
            menu.StoreDialog = Obj("StoreDialog");
            menu.StoreDialog.SetActive(false);
            store = Add<Purchaser>("Store");
            store.manager = menu;
        });
        Engine.AddScene("Level", () => level = Level3D.Build(t =>
        {
            Add<Purchaser>("Store").manager3D = t.M;
            open = Add<BuyStore3D>("ToStore");
            open.TostoreBtn = true;
            open.StoreDialog = Obj("StoreDialog");
            open.StoreDialog.SetActive(false);
            back = Add<BuyStore3D>("Back");
            back.BackTomain = true;
            back.MultiMenueManager = Add<MultiMenue>("MultiMenu");
        }));
        // Index 0 is the intro scene because it was registered first; one frame lets the store
        // fill the price texts.
        SceneManager.LoadScene(0);
        Engine.Frame();
        Assert.Equal(new[] { "0.99", "1.99", "2.99", "1.49" }, menu.Prices.Select(p => p.text));
        // Buying here is refused, and the refusal shows up only on standard error, hence Logged.
        Assert.Contains("OnPurchaseFailed: FAIL. Product: 'product.a'", Logged(store.BuyProductA));
        Assert.Contains("Not supported on this platform", Logged(store.RestorePurchases));
        int coins = 0;
        // Coins accumulate across purchases: 400, then 400 + 1000 = 1400, then 1400 + 1700 = 3100.
        // Each step writes the running total to both the message and the coins text.
        foreach (var (id, add) in new[] { ("product.a", 400), ("product.b", 1000), ("product.c", 1700) })
        {
            store.ProcessPurchase(new PurchaseEventArgs(new Product(id, ProductType.Consumable)));
            coins += add;
            Assert.Equal(("Total Coins: " + coins, coins + ""), (menu.MssgTxt.text, menu.CoinsTxt.text));
        }
        // The non-consumable stores 3331 under plyrads and reports the removal in the message
        // text.
        store.ProcessPurchase(new PurchaseEventArgs(new Product("noads", ProductType.NonConsumable)));
        Assert.Equal((3331, "Ads removed"), (PlayerPrefs.GetInt("plyrads"), menu.MssgTxt.text));

        SceneManager.LoadScene(1);
        // No frame runs between the load and this assertion, so the level prices must be set
        // during the load itself.
        Assert.Equal(new[] { "0.99", "1.99", "2.99", "1.49" }, level.M.Prices.Select(p => p.text));
        Engine.Tap(open.gameObject);
        Assert.True(open.StoreDialog.activeSelf);
        // Going back lands on the intro scene with its store dialog open, and the static ShowStore
        // flag must end up cleared.
        Engine.Tap(back.gameObject);
        Engine.Frame();
        Assert.Equal(("Intro", true, false), (SceneManager.GetActiveScene().name, menu.StoreDialog.activeSelf, BuyStore3D.ShowStore));
    }

    [Fact]
    public void DownloadAds_ReadsItsConfig_PicksTheProvider_AndFetchesTheAdImage()
    {
        // A temporary directory holds both the config and the image, so each can be fetched
        // through a file URI.
        string dir = Directory.CreateTempSubdirectory().FullName;
        File.WriteAllBytes(Path.Combine(dir, "ad.png"), new byte[] { 0x89, 80, 78, 71, 13, 10, 26, 10, 0, 0, 0, 13, 73, 72, 68, 82, 0, 0, 0, 3, 0, 0, 0, 2, 8, 6, 0, 0, 0 });
        // Each call starts over with Fresh, rewrites ads.txt, rebuilds the intro scene with both
        // ad components, and runs 0.1 seconds for the download to finish.
        DownloadAds Fetch(string config)
        {
            Fresh();
            File.WriteAllText(Path.Combine(dir, "ads.txt"), config);
            DownloadAds ads = null;
            Scene(() =>
            {
                ads = Add<DownloadAds>("Ads");
                ads.LinkTxtFile = new Uri(Path.Combine(dir, "ads.txt")).AbsoluteUri;
                ads.Admobads = ads.gameObject.AddComponent<AdmobSC>();
                ads.UnityAds = ads.gameObject.AddComponent<UnityAdsSC>();
            }, "Intro");
            Engine.Run(0.1f);
            return ads;
        }
        // The config is an OK marker followed by semicolon-separated key|value pairs. Here ad 1
        // enables the ad, provider Unity selects the Unity component, img is the picture to load
        // and app becomes AppUrl.
        var unity = Fetch("OK;ad|1;provider|Unity;img|" + new Uri(Path.Combine(dir, "ad.png")).AbsoluteUri + ";app|https://app.example/maze");
        Assert.True(DownloadAds.UsingUnityAds && Advertisement.isInitialized && unity.ImgDownloaded && !unity.Admobads.Started);
        Assert.Equal((3, 2, "https://app.example/maze"), (unity.AdsSprite.texture.width, unity.AdsSprite.texture.height, unity.AppUrl));
        // With ad 0 and the other provider, Admobads is started, but AdAvailable stays false and
        // Unity Ads is not initialized.
        var admob = Fetch("OK;ad|0;provider|AdMob");
        Assert.True(admob.Admobads.Started && !admob.AdAvailable && !Advertisement.isInitialized);
        // A config with no pairs after OK starts neither component and leaves AdsSprite null.
        var bad = Fetch("OK;ad");
        Assert.True(!bad.AdAvailable && !bad.Admobads.Started && bad.AdsSprite == null);
    }

    [Fact]
    public void UnityAds_ShowsAnAdAfterAMaze_AndARewardedOneSetsRewAd()
    {
        Level3D level = null;
        MultiMenue multi = null;
        // Registration order fixes the scene indices: Intro 0, Maze 1, Level 2, IntroMultiPlayer
        // 3.
        Engine.AddScene("Intro", () => Add<UnityAdsSC>("Ads"));
        Engine.AddScene("Maze", () => { });
        Engine.AddScene("Level", () => level = Level3D.Build());
        Engine.AddScene("IntroMultiPlayer", () =>
        {
            multi = Add<MultiMenue>("MultiMenu");
            multi.tag = "MultiMenuMgr";
        });
        // The static flag and the initialization make Unity Ads the chosen provider before any
        // scene loads.
        DownloadAds.UsingUnityAds = true;
        Advertisement.Initialize("game");
        // Loads Intro, Maze and Level in turn, one frame each; by the end the level manager's
        // RewAd must be set.
        for (int i = 0; i < 3; i++)
        {
            SceneManager.LoadScene(i);
            Engine.Frame();
        }
        Assert.True(level.M.RewAd);
        SceneManager.LoadScene(3);
        Engine.Frame();
        Assert.False(multi.RewAd);
        // The ad object is looked up as UnityAdssSC, not by the Ads name it was added with. A
        // rewarded video shown with true then sets RewAd on the multiplayer menu.
        GameObject.Find("UnityAdssSC").GetComponent<UnityAdsSC>().ShowAd("rewardedVideo", true);
        Assert.True(multi.RewAd);
    }

    [Fact]
    public void QuitGame_OpensTheAdsAppOrTheDefault_ClosesAndQuits()
    {
        QuitGame link = null, close = null, quit = null;
        DownloadAds ads = null;
        // The ad source is tagged CustomAd, and its sprite and app link are what the link button
        // is expected to show and open.
        Scene(() =>
        {
            ads = Add<DownloadAds>("Ads");
            ads.tag = "CustomAd";
            ads.AdsSprite = new Sprite { name = "ad" };
            ads.AppUrl = "https://app.example/maze";
            link = Obj("Link").AddComponent<QuitGame>();
            link.GotoLink = true;
            link.AdImg = link.gameObject.AddComponent<Image>();
            close = Add<QuitGame>("Close");
            close.Close = true;
            close.Parent = Obj("Dialog");
            quit = Add<QuitGame>("Quit");
            quit.Quit = true;
        }, "Intro");
        Assert.Equal("ad", link.AdImg.sprite.name);
        Engine.Tap(link.gameObject);
        Assert.Equal("https://app.example/maze", Application.OpenedURL);
        // With an empty AppUrl, the link falls back to the developer page in the store.
        ads.AppUrl = "";
        Engine.Tap(link.gameObject);
        Assert.StartsWith("https://play.google.com/store/apps/dev", Application.OpenedURL);
        Engine.Tap(close.gameObject);
        Assert.False(close.Parent.activeSelf);
        Engine.Tap(quit.gameObject);
        Assert.True(Application.QuitCalled);
    }

    [Fact]
    public void Leaderboard_SignsInSilentlyOnTheFirstThreeLaunches_AndATapShowsTheBoard()
    {
        GPGS board = null;
        // GPS counts launches. At 2 the player is signed in without a tap and GPS becomes 3, and
        // the Twn value 4 is posted as the score.
        PlayerPrefs.SetInt("GPS", 2);
        PlayerPrefs.SetInt("Twn", 4);
        Scene(() => board = Add<GPGS>("Leaderboard"));
        Assert.True(Social.localUser.authenticated);
        Assert.Equal((3, 4L, null), (PlayerPrefs.GetInt("GPS"), PlayGamesPlatform.Instance.Scores["YOUR_LEADERBOARD_ID"], PlayGamesPlatform.Instance.ShownBoard));
        Fresh();
        // At GPS 3 there is no silent sign-in; the tap signs in, shows the board and posts Twn 5.
        PlayerPrefs.SetInt("GPS", 3);
        PlayerPrefs.SetInt("Twn", 5);
        Scene(() => board = Add<GPGS>("Leaderboard"));
        Assert.False(Social.localUser.authenticated);
        Engine.Tap(board.gameObject);
        Assert.True(Social.localUser.authenticated);
        Assert.Equal(("YOUR_LEADERBOARD_ID", 5L), (PlayGamesPlatform.Instance.ShownBoard, PlayGamesPlatform.Instance.Scores["YOUR_LEADERBOARD_ID"]));
    }

    [Fact]
    public void RateUs_OpensTheAddress_WithThe50CoinBonusOnlyOnce()
    {
        RateUs rate = null;
        Level3D level = null;
        Scene(() => level = Level3D.Build(t =>
        {
            rate = Add<RateUs>("Rate");
            rate.URL = "https://store.example/rate";
            rate.GetCoins = true;
            rate.TstR = Obj("Prompt");
            rate.Parent = Obj("Dialog");
        }));
        // The first tap opens the URL, sets Rate and RateCoin to 1, adds 50 coins, writes the
        // message and hides both the prompt and the dialog.
        Engine.Tap(rate.gameObject);
        Assert.Equal((1, 1, 50), (PlayerPrefs.GetInt("Rate"), PlayerPrefs.GetInt("RateCoin"), PlayerPrefs.GetInt("Coins")));
        Assert.Equal(("https://store.example/rate", "50 coins were added - You have 50 Coins"), (Application.OpenedURL, level.M.MssgTxt.text));
        Assert.False(rate.TstR.activeSelf || rate.Parent.activeSelf);
        // RateCoin is already 1, so a second tap leaves the coins at 50.
        Engine.Tap(rate.gameObject);
        Assert.Equal(50, PlayerPrefs.GetInt("Coins"));
        Scene(() => rate = Add<RateUs>("Rate"));
        // The prompt is assigned after the scene is built, so hiding it because of the stored Rate
        // must happen during the frame that follows.
        rate.TstR = Obj("Prompt");
        Engine.Frame();
        Assert.False(rate.TstR.activeSelf);
    }

    [Fact]
    public void Panels_PrivacyAgreementIsStored_ButtonsSwitchPanels_GameOverToggles()
    {
        PrivacyCS agree = null, read = null;
        BtnsSc next = null;
        HideGameOver toggle = null;
        Scene(() =>
        {
            var privacy = Obj("Privacy");
            agree = Add<PrivacyCS>("Agree");
            agree.AgreeBtn = true;
            read = Add<PrivacyCS>("Read");
            agree.PrivacyP = read.PrivacyP = privacy;
            next = Add<BtnsSc>("Next");
            next.Confrm1 = true;
            next.P1 = Obj("First");
            next.Targ1 = Obj("Second");
            next.Targ1.SetActive(false);
            toggle = Add<HideGameOver>("Toggle");
            toggle.GameOver = Obj("GameOver");
            toggle.TotWins = Obj("Wins");
        });
        // Agreeing stores 4 under Privacy and hides the shared panel. The Read button, without
        // AgreeBtn, shows the same panel again.
        Engine.Tap(agree.gameObject);
        Assert.Equal((4, false), (PlayerPrefs.GetInt("Privacy"), agree.PrivacyP.activeSelf));
        Engine.Tap(read.gameObject);
        Assert.True(read.PrivacyP.activeSelf);
        // With Confrm1 set, the tap hides P1 and shows Targ1.
        Engine.Tap(next.gameObject);
        Assert.True(!next.P1.activeSelf && next.Targ1.activeSelf);
        // Each tap flips both the game-over object and the wins object together.
        Engine.Tap(toggle.gameObject);
        Assert.False(toggle.GameOver.activeSelf || toggle.TotWins.activeSelf);
        Engine.Tap(toggle.gameObject);
        Assert.True(toggle.GameOver.activeSelf && toggle.TotWins.activeSelf);
    }

    [Fact]
    public void InternetCheck_EveryThreeSeconds_ShowsTheNoticeAndPausesSoundWhileOffline()
    {
        // Binding port 0 and then stopping yields a free loopback port with nothing listening, so
        // requests sent through the proxy fail to connect.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        var proxy = HttpClient.DefaultProxy;
        // The default proxy is swapped for the run and restored in finally, so later tests get the
        // original one.
        HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + port);
        try
        {
            CheckInterenet check = null;
            Scene(() =>
            {
                check = Add<CheckInterenet>("Internet");
                check.NoIntObj = Obj("NoInternet");
                check.NoIntObj.SetActive(false);
                check.manager = Add<managerSC>("Manager");
            });
            // Within 0.1 seconds the first check has failed: the notice shows, the manager is
            // flagged and audio is paused.
            Engine.Run(0.1f);
            Assert.True(check.NoIntObj.activeSelf && check.manager.NoInternet && AudioListener.pause);
            // A listener now opens on the same port and answers one proxied request with a 200
            // reply.
            var server = new TcpListener(IPAddress.Loopback, port);
            server.Start();
            Task.Run(() =>
            {
                using (var client = server.AcceptTcpClient())
                {
                    var stream = client.GetStream();
                    // The request is read once before replying; its content is not checked.
                    stream.Read(new byte[4096], 0, 4096);
                    var reply = System.Text.Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 2\r\nConnection: close\r\n\r\nok");
                    stream.Write(reply, 0, reply.Length);
                }
            });
            // Three seconds span one check interval, so the next check succeeds and undoes all
            // three effects.
            Engine.Run(3);
            server.Stop();
            Assert.False(check.NoIntObj.activeSelf || check.manager.NoInternet || AudioListener.pause);
        }
        finally
        {
            HttpClient.DefaultProxy = proxy;
        }
    }
}
