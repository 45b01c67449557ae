/*
 * Tests how remote settings decide the news list, cross-promotion promos and ads, the more-games,
 * end-game and fan-page links, and the required-version check. Before each test, the RemoteTest
 * base resets the engine host, points persistent data at a folder from Host.TempDir and sets the
 * app version to 1.2.0. Each test then writes a JSON payload through Settings, which forces a
 * reread, and asserts what the game code reads from it. URLs that a call would open are captured
 * with Host.Opened and compared as lists, so their order and count matter. Dispose restores the
 * version and a null installer.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using CyveTix.Game.CrossPromotion;
using CyveTix.Game.News;
using CyveTix.Game.UI;
using CyveTix.Game.Utility;
using CyveTix.Game.Version;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Issue 6: what the remote settings choose (news, cross-promotion, links, the version check),
// read by the stand-in from a RemoteSettings.json each test writes. The installer is unknown, so
// the store is Skillz unless a test says otherwise.
namespace RemoteTests
{
    /// <summary>
    /// xUnit builds a new instance for each test and disposes it afterwards, so this constructor
    /// and Dispose bracket every test in the derived classes.
    /// </summary>
    public abstract class RemoteTest : IDisposable
    {
        /// <summary>
        /// Prefix of the store page that a link with only an id opens under the default store; for
        /// example, id app7 is expected to open Skillz + "app7".
        /// </summary>
        protected const string Skillz = "http://games.skillz.com/game/";

        protected RemoteTest()
        {
            EngineHost.Reset();
            // Settings writes RemoteSettings.json into whatever folder is set here, so each test
            // reads only the payloads it wrote itself.
            Application.persistentDataPath = Host.TempDir();
            // 1.2.0 lies inside the 1.0 to 2.0 range that most news items give, so those items
            // pass the version filter unless a test changes the version.
            Application.version = "1.2.0";
            // Installer also clears the cached store, so the empty name is looked at anew rather
            // than reusing an earlier test's store.
            Installer("");
        }

        public void Dispose()
        {
            // Undoes the constructor's version and installer so that tests outside this base, in
            // the same collection, see 1.0.0 and no installer name.
            Application.version = "1.0.0";
            Installer(null);
        }

        // StoreUtility keeps the store it detected first: forget it.
        protected static void Installer(string name)
        {
            Application.installerName = name;
            // The private static field is reached by reflection; putting it back to None is what
            // lets a new installerName take effect, since otherwise the first store detected in
            // the process would stay for every later test.
            typeof(StoreUtility).GetField("m_selectedStore", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, StoreUtility.Store.None);
        }

        // Writes the settings (single quotes stand for double) and fetches them.
        protected static void Settings(string json)
        {
            // Single quotes are swapped for double quotes so that payloads can be written inline,
            // which means a payload cannot contain a literal apostrophe.
            File.WriteAllText(Path.Combine(Application.persistentDataPath, "RemoteSettings.json"), json.Replace('\'', '"'));
            // The forced update means assertions placed right after Settings already see the new
            // values without running a frame.
            RemoteSettings.ForceUpdate();
        }

        /// <summary>
        /// Names the new object after the component type; a null parent leaves it at the scene
        /// root, and SetParent with false keeps its local transform values.
        /// </summary>
        protected static T Add<T>(Transform parent) where T : Component
        {
            GameObject go = new GameObject(typeof(T).Name);
            if (parent != null) go.transform.SetParent(parent, false);
            return go.AddComponent<T>();
        }

        /// <summary>
        /// An empty child transform, used as the container that panels or link buttons are placed
        /// under.
        /// </summary>
        protected static Transform Child(Transform parent)
        {
            Transform child = new GameObject("child").transform;
            child.SetParent(parent, false);
            return child;
        }
    }

    /// <summary>
    /// Tests in the same xUnit collection never run in parallel, which matters because they share
    /// the static engine host.
    /// </summary>
    [Collection("Engine")]
    public class NewsTests : RemoteTest
    {
        // The news scene: its menu and the prefabs of a panel and a link button.
        static NewsMenu Menu()
        {
            // The prefabs are wired by hand the way inspector fields would be; newsButton points
            // at the button prefab, and each kept link of an item is expected to become a
            // NewsButton under that panel's buttons child.
            GameObject buttonAsset = EngineHost.Prefab("NewsButton");
            NewsButton button = buttonAsset.AddComponent<NewsButton>();
            button.mTextName = Add<TextMeshProUGUI>(buttonAsset.transform);
            GameObject panelAsset = EngineHost.Prefab("NewsPanel");
            NewsPanel panel = panelAsset.AddComponent<NewsPanel>();
            panel.mTextTitle = Add<TextMeshProUGUI>(panelAsset.transform);
            panel.mTextDate = Add<TextMeshProUGUI>(panelAsset.transform);
            panel.mTextStory = Add<TextMeshProUGUI>(panelAsset.transform);
            panel.buttons = Child(panelAsset.transform);
            panel.newsButton = button;
            // The menu is built only when the newsScene loader runs, so the test's menu variable
            // stays null until that scene has loaded.
            NewsMenu menu = new GameObject("menu").AddComponent<NewsMenu>();
            menu.newsPrefab = panel;
            menu.newsContent = Child(menu.transform);
            return menu;
        }

        [Fact]
        public void NewsMenuShowsNewsNewestFirstAndOpensLinks()
        {
            // Both items are in range for version 1.2.0; the second has three links, and under the
            // default store the GooglePlay one is expected to be dropped, leaving Get and Web.
            Settings("{'news':{'news':[" +
                "{'id':'1','title':'Old','date':'01-02-2020','version_min':'1.0','version_max':'2.0'}," +
                "{'id':'2','title':'New','story':'Story','date':'05-03-2020','version_min':'1.0','version_max':'2.0','links':[" +
                "{'name':'Get','store':'Skillz','id':'app7'},{'name':'Web','store':'Skillz','url':'http://web.example'}," +
                "{'name':'Play','store':'GooglePlay','id':'gp'}]}]}}");
            new GameObject("news").AddComponent<NewsService>();
            NewsNotify notify = Add<NewsNotify>(null);
            notify.notifyIcon = Add<Image>(notify.transform);
            notify.textCount = Add<TextMeshProUGUI>(notify.transform);
            // menuName is the scene the news menu returns to on Close; the loader registered for
            // menu records that load in back.
            notify.menuName = "menu";
            NewsMenu menu = null;
            string back = null;
            EngineHost.RegisterScene("newsScene", () => menu = Menu());
            EngineHost.RegisterScene("menu", () => back = "menu");
            // After one frame the notifier shows both unread items, so the count is 2.
            EngineHost.Frame(0.1f);
            Assert.True(notify.notifyIcon.gameObject.activeSelf);
            Assert.Equal("2", notify.textCount.text);

            // ShowNews loads newsScene, and the next frame runs its loader and fills newsContent.
            notify.ShowNews();
            EngineHost.Frame(0.1f);
            Transform content = menu.newsContent;
            Assert.Equal(2, content.childCount);
            NewsPanel first = content.GetChild(0).GetComponent<NewsPanel>();
            // Dates are read as day-month-year, so 05-03-2020 shows as 05 Mar 2020; 5 March is
            // later than 1 February, which puts New first.
            Assert.Equal(new[] { "New", "Story", "05 Mar 2020" }, new[] { first.mTextTitle.text, first.mTextStory.text, first.mTextDate.text });
            Assert.Equal("Old", content.GetChild(1).GetComponent<NewsPanel>().mTextTitle.text);
            NewsButton[] buttons = first.buttons.GetComponentsInChildren<NewsButton>();
            Assert.Equal(new[] { "Get", "Web" }, buttons.Select(b => b.mTextName.text));
            // Get has only an id and opens the store prefix plus app7; Web has a url, which opens
            // as written.
            Assert.Equal(new[] { Skillz + "app7", "http://web.example" }, Host.Opened(() => { buttons[0].OpenLink(); buttons[1].OpenLink(); }));

            // Opening the menu marked the news read.
            Assert.Equal(0, NewsService.NewNewsCount);
            EngineHost.Frame(1f);
            Assert.False(notify.notifyIcon.gameObject.activeSelf);

            // Close loads the menu scene; the news menu lived in the unloaded scene and is
            // destroyed, which Unity's overloaded == reports as null.
            menu.Close();
            EngineHost.Frame(0.1f);
            Assert.Equal("menu", back);
            Assert.True(menu == null);
        }

        [Fact]
        public void NewsKeepsTheInstallersStoreAndVersionRange()
        {
            // The version 1,5 must match an item bounded to exactly 1.5, because the skillz item
            // below is expected to be kept.
            Application.version = "1,5";
            // Of the nine items, four are kept: no id lacks an id, google names another store,
            // below starts at 1.6, and above and max only end at 1.4. The rest sort newest first:
            // later (1 June 2021), skillz (1 January 2020), open range (2019), and bad date, whose
            // date does not parse, last.
            Settings("{'news':{'news':[" +
                "{'title':'no id','version_min':'1.0','version_max':'2.0'}," +
                "{'id':'google','store':'GooglePlay','version_min':'1.0','version_max':'2.0'}," +
                "{'id':'below','version_min':'1.6','version_max':'2.0'}," +
                "{'id':'above','version_min':'1.0','version_max':'1.4'}," +
                "{'id':'bad date','date':'2020-01-01','version_min':'1.0','version_max':'2.0','links':[{'name':'no store','id':'x'}]}," +
                "{'id':'skillz','store':'Skillz','date':'01-01-2020','version_min':'1.5','version_max':'1.5'}," +
                "{'id':'later','date':'01-06-2021','version_min':'1.0','version_max':'2.0'}," +
                "{'id':'open range','date':'01-01-2019'},{'id':'max only','version_max':'1.4'}]}}");
            new GameObject("news").AddComponent<NewsService>();

            // An empty min or max leaves that side of the range open.
            NewsItem[] items = NewsService.GetNewsItems();
            Assert.Equal(new[] { "later", "skillz", "open range", "bad date" }, items.Select(i => i.NewsId));
            // Its one link names no store and is dropped, so a link must name the current store to
            // be kept.
            Assert.Empty(items[3].Links);
            // A date that does not parse is never new.
            Assert.Equal(3, NewsService.NewNewsCount);

            // Payloads without the news list keep what was read.
            foreach (string payload in new[] { "{'news':{'other':[]}}", "{'news':''}", "{}" })
            {
                // Each of the three payloads forces its own reread, and the four items survive
                // every one of them.
                Settings(payload);
                Assert.Equal(4, NewsService.GetNewsItems().Length);
            }
            // An explicit empty array, unlike a missing one, does clear the list.
            Settings("{'news':{'news':[]}}");
            Assert.Empty(NewsService.GetNewsItems());
        }
    }

    [Collection("Engine")]
    public class CrossPromoTests : RemoteTest
    {
        /// <summary>
        /// Android payload: the promo Nothing has neither id nor url, leaving two promos; of the
        /// ads, off has use false and the third has no id, leaving ad1 at JSON index 0 and ad2 at
        /// index 3. Only ad1 sets a button text and a time.
        /// </summary>
        const string Links = "{'CrossLinks_android':{'promos':[{'name':'Alpha','id':'a1'},{'url':'http://beta.example'},{'name':'Nothing'}]," +
            "'ads':[{'id':'ad1','use':true,'text':'get it','time':1},{'id':'off','use':false},{'use':true},{'id':'ad2','use':true}]}}";

        /// <summary>
        /// One sprite per JSON ad entry; the panel is expected to pick a sprite by the ad's
        /// position in the JSON list, skipped entries included, so ad2 shows sprites[3].
        /// </summary>
        readonly Sprite[] sprites = Enumerable.Range(0, 4).Select(i => Sprite.Create(null, new Rect(), Vector2.zero)).ToArray();

        // The "ad" dialog of the dialog group.
        CrossPromoPanel AdDialog()
        {
            // The panel is registered under the key ad, the key every ShowAd call in these tests
            // names.
            CrossPromoPanel panel = null;
            EngineHost.Build(() =>
            {
                UISimpleDialogGroup group = new GameObject("dialogs").AddComponent<UISimpleDialogGroup>();
                panel = Add<CrossPromoPanel>(group.transform);
                panel.textButton = Add<TextMeshProUGUI>(panel.transform);
                panel.image = Add<Image>(panel.transform);
                panel.sprites = sprites;
                group.items.Add(new UISimpleDialogGroup.UIDialogItem { key = "ad", dialog = panel });
            });
            return panel;
        }

        [Fact]
        public void CrossPromoOpensPromosAndShowsAdsInTurn()
        {
            Settings(Links);
            // Count 2 confirms that Nothing was dropped for having neither id nor url.
            CrossPromo.GetLinks();
            Assert.Equal(2, CrossPromo.Count);
            // Alpha has an id and opens the store prefix plus a1; the second promo has only a url,
            // which opens directly.
            Assert.Equal(new[] { Skillz + "a1", "http://beta.example" },
                Host.Opened(() => { CrossPromo.OpenPromotionLink(CrossPromo.GetItem(0)); CrossPromo.OpenPromotionLink(CrossPromo.GetItem(1)); }));

            CrossPromoPanel panel = AdDialog();
            CrossPromo.ShowAd("ad", null);
            Assert.True(panel.IsActive);
            Assert.Equal("get it", panel.textButton.text);
            // ad1 is JSON index 0, hence sprites[0].
            Assert.Same(sprites[0], panel.image.sprite);
            panel.Hide(); // as the close animation ends
            // After Hide, OpenAdStore still opens the store page of the ad just shown.
            Assert.Equal(new[] { Skillz + "ad1" }, Host.Opened(CrossPromo.OpenAdStore));

            // The next ad waits for its own interval, 48 hours by default.
            CrossPromo.AdTime = DateTime.Now.AddHours(-47);
            // AdTime is when the last ad was shown: 47 hours ago is short of ad2's default 48
            // hours, so the panel stays hidden, while 49 hours ago is enough.
            CrossPromo.ShowAd("ad", null);
            Assert.False(panel.IsActive);
            CrossPromo.AdTime = DateTime.Now.AddHours(-49);
            CrossPromo.ShowAd("ad", null);
            // ad2 sets no text, so the button shows the default word download.
            Assert.Equal("download", panel.textButton.text);
            Assert.Same(sprites[3], panel.image.sprite);
            Assert.Equal(new[] { Skillz + "ad2" }, Host.Opened(panel.DownloadGame));   // JSON index 3
            panel.Hide();
            // OpenAdStore follows the latest ad shown, which is now ad2.
            Assert.Equal(new[] { Skillz + "ad2" }, Host.Opened(CrossPromo.OpenAdStore));
        }

        [Fact]
        public void CrossPromoButtonRotatesNamesAndFollowsUpdates()
        {
            Settings(Links);
            CrossPromo.Init();
            CrossPromo.GetLinks();
            CrossPromoButton button = null;
            EngineHost.Build(() =>
            {
                button = new GameObject("promo").AddComponent<CrossPromoButton>();
                button.textGameName = Add<TextMeshProUGUI>(button.transform);
                button.textCounter = Add<TextMeshProUGUI>(button.transform);
            });
            // After 0.6 s the button shows the first promo, Alpha, as 1 of 2 with its name
            // visible.
            EngineHost.Frame(0.6f);
            Assert.Equal(new[] { "Alpha", "1/2" }, new[] { button.GameName, button.textCounter.text });
            Assert.True(button.NameActive);
            // After 10 more seconds it has moved to the second promo, which has no name, so the
            // name is hidden and the counter reads 2/2.
            EngineHost.Frame(10f);
            Assert.Equal("2/2", button.textCounter.text);
            Assert.False(button.NameActive);
            Assert.Equal(new[] { "http://beta.example" }, Host.Opened(button.ShowMoreGames));
            // Next wraps from the last promo back to the first.
            button.Next();
            Assert.Equal(new[] { "Alpha", "1/2" }, new[] { button.GameName, button.textCounter.text });

            // The new payload reaches the button with no GetLinks call and no frame: right after
            // Settings it shows Gamma as 1/1.
            Settings("{'CrossLinks_android':{'promos':[{'name':'Gamma','id':'g1'}]}}");
            Assert.Equal(new[] { "Gamma", "1/1" }, new[] { button.GameName, button.textCounter.text });
        }

        [Fact]
        public void CrossPromoReadsTheStoresKeyClampsIntervalsAndWraps()
        {
            // This installer name selects the Google Play store, so CrossLinks_google is read and
            // CrossLinks_android is ignored.
            Installer("com.android.vending");
            Settings("{'CrossLinks_android':{'promos':[{'id':'x'}]},'CrossLinks_google':{'promos':[{'id':'g'}]," +
                "'ads':[{'id':'quick','use':true,'time':0},{'id':'slow','use':true,'time':1000}]}}");
            CrossPromo.GetLinks();
            Assert.Equal("g", CrossPromo.GetItem(0).Id);
            CrossPromoPanel panel = AdDialog();

            // Intervals are held between an hour and a week.
            CrossPromo.AdTime = DateTime.Now.AddMinutes(-30);
            // quick's time of 0 is raised to one hour, so 30 minutes is too soon and 2 hours is
            // enough; slow's 1000 is held to a week, so 8 days ago is enough for it.
            CrossPromo.ShowAd("ad", null);
            Assert.False(panel.IsActive);
            CrossPromo.AdTime = DateTime.Now.AddHours(-2);
            CrossPromo.ShowAd("ad", null);
            Assert.Same(sprites[0], panel.image.sprite);
            panel.Hide();
            CrossPromo.AdTime = DateTime.Now.AddDays(-8);
            CrossPromo.ShowAd("ad", null);
            Assert.Same(sprites[1], panel.image.sprite);
            panel.Hide();
            // After the last ad comes the first.
            CrossPromo.AdTime = DateTime.Now.AddHours(-2);
            CrossPromo.ShowAd("ad", null);
            Assert.Same(sprites[0], panel.image.sprite);
            panel.Hide();

            // An empty payload changes nothing; one without promos keeps them and drops the ads.
            Settings("{'CrossLinks_google':''}");
            // An empty string for the google key leaves both lists as they were, so an ad still
            // shows after 8 days.
            CrossPromo.GetLinks();
            CrossPromo.AdTime = DateTime.Now.AddDays(-8);
            CrossPromo.ShowAd("ad", null);
            Assert.True(panel.IsActive);
            panel.Hide();
            // With ads empty and no promos key, the ads are cleared but the one promo is kept, so
            // no ad shows and Count stays 1.
            Settings("{'CrossLinks_google':{'ads':[]}}");
            CrossPromo.GetLinks();
            CrossPromo.AdTime = DateTime.Now.AddDays(-8);
            CrossPromo.ShowAd("ad", null);
            Assert.False(panel.IsActive);
            Assert.Equal(1, CrossPromo.Count);
        }
    }

    [Collection("Engine")]
    public class LinkTests : RemoteTest
    {
        [Fact]
        public void LinksOpenTheirStorePageOrUrl()
        {
            // MoreLink and EndGame carry the _android suffix and FanPage has none; EndGame and
            // FanPage each have both an id and a url.
            Settings("{'MoreLink_android':{'id':'more1'},'EndGame_android':{'name':'Sequel','id':'end1','url':'http://end.example'}," +
                "'FanPage':{'id':'fan1','url':'http://fan.example'}}");
            Assert.True(GameUtility.HasMoreGames() && GameUtility.HasEndGame() && GameUtility.HasFanPage());
            Assert.Equal("more1", GameUtility.GetMoreGamesId());
            Assert.Equal("Sequel", GameUtility.GetEndGameName());
            // The flag is true after settings bring a more-games entry, and false once
            // ShowMoreGames has opened it.
            Assert.True(GameUtility.HasMoreGamesChanged());
            // With both an id and a url, the store page alone opens.
            Assert.Equal(new[] { Skillz + "more1", Skillz + "end1", Skillz + "fan1" },
                Host.Opened(() => { GameUtility.ShowMoreGames(); GameUtility.ShowEndGame(); GameUtility.ShowFanPage(); }));
            Assert.False(GameUtility.HasMoreGamesChanged());

            // Without a more-games entry: the developer page.
            Settings("{}");
            // With no MoreLink entry, ShowMoreGames falls back to a fixed developer page.
            Assert.Equal(new[] { "http://www.studio.example" }, Host.Opened(GameUtility.ShowMoreGames));
        }

        [Fact]
        public void LinksWithoutIdOrUrlOpenNothing()
        {
            // Empty strings, and an entry whose only field is an empty name, count as absent.
            Settings("{'MoreLink_android':'','EndGame_android':{'name':''},'FanPage':''}");
            Assert.False(GameUtility.HasMoreGames() || GameUtility.HasEndGame() || GameUtility.HasFanPage());
            Assert.Equal("", GameUtility.GetMoreGamesId());
            // With no usable entry, the id falls back to the empty string and the end-game name to
            // More Games.
            Assert.Equal("More Games", GameUtility.GetEndGameName());
            Assert.Empty(Host.Opened(() => { GameUtility.ShowMoreGames(); GameUtility.ShowEndGame(); GameUtility.ShowFanPage(); }));

            // A url stands for the id.
            Settings("{'MoreLink_android':{'url':'http://more.example'}}");
            Assert.Equal("http://more.example", GameUtility.GetMoreGamesId());
        }
    }

    [Collection("Engine")]
    public class VersionTests : RemoteTest
    {
        /// <summary>
        /// The GooglePlay entry has a 9.0 minimum and no maximum; the Skillz entry runs from 1.1 to
        /// 1.5. Which entry applies depends on the installer's store.
        /// </summary>
        const string Versions = "{'version_game':{'versions':[{'store':'GooglePlay','version_min':'9.0','id':'gp'}," +
            "{'store':'Skillz','version_min':'1.1','version_max':'1.5','id':'sk'}]}}";

        [Fact]
        public void OldVersionOpensItsStorePageAndQuits()
        {
            Settings(Versions);
            Application.version = "1.0";
            // CorrectVersion checks the version current at the time it is read, so setting
            // Application.version after Settings still counts.
            Assert.False(VersionManager.CorrectVersion);
            VersionPanel panel = new GameObject("version").AddComponent<VersionPanel>();
            // Under the default store the sk entry applies; only log lines for Application calls
            // are compared, so the page must open before the quit.
            Assert.Equal(new[] { "Application.OpenURL: " + Skillz + "sk", "Application.Quit" },
                Host.Logged(panel.OpenUpdate).Where(m => m.StartsWith("Application.")));

            Application.version = "1.3";
            Assert.True(VersionManager.CorrectVersion);
            // With a correct version, OpenUpdateLink opens nothing.
            Assert.Empty(Host.Opened(VersionManager.OpenUpdateLink));
        }

        [Fact]
        public void VersionRangeIsInclusiveForTheInstallersStore()
        {
            Settings(Versions);
            // Both ends are inclusive, so 1.1 and 1.5 pass; 1.5.1 exceeds 1.5 on its third part,
            // and 1.0.9 and 1.0.10 fall below 1.1 on their second part.
            foreach ((string version, bool correct) in new[] { ("1.1", true), ("1.5", true), ("1.5.1", false), ("1.0.9", false), ("1.0.10", false) })
            {
                Application.version = version;
                Assert.Equal(correct, VersionManager.CorrectVersion);
            }

            // An empty payload keeps the range read last.
            Settings("{'version_game':''}");
            // 1.0 is still below the 1.1 minimum that was kept.
            Application.version = "1.0";
            Assert.False(VersionManager.CorrectVersion);

            Installer("com.android.vending");
            Application.version = "1.3";
            // Settings is reread after the installer change, and the GooglePlay entry's 9.0
            // minimum now fails 1.3.
            Settings(Versions);
            Assert.False(VersionManager.CorrectVersion);
            // Without a version_max there is no upper limit.
            Application.version = "9.5";
            Assert.True(VersionManager.CorrectVersion);
        }
    }
}
