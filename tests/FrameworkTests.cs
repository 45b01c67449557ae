/*
 * Exercises framework helpers on a simulated engine: a name-keyed resource cache, a bundle manager
 * whose loads return promises and run in a queue, a screenshot component writing PNGs per
 * configured resolution, offsets moved on orientation changes, a paged help panel, and haptic
 * levels sent to the Android vibrator. Each class resets the engine host before its tests. The
 * asset and screenshot classes work in a temporary directory that Dispose deletes. Timed and
 * promise-based behaviour is checked by stepping frames with Host.Frames and then reading what
 * settled, was logged or was written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CyveTix.Game.Asset;
using CyveTix.Game.UI;
using CyveTix.Game.Utility;
using RSG;
using TMPro;
using UnityEngine;
using UnityEngine.UI.Extensions;
using Xunit;

// The framework's jobs of issue 7: assets by name and from bundles, screenshots and thumbnails,
// orientation offsets, the help pager and haptic feedback through the Android vibrator.
namespace FrameworkTests
{
    /// <summary>
    /// Classes in the same xUnit collection run one at a time, which the shared static engine host
    /// needs.
    /// </summary>
    [Collection("Engine")]
    public class AssetTests : IDisposable
    {
        readonly string dir = Host.TempDir();

        public AssetTests()
        {
            EngineHost.Reset();
            // Bundles are looked up under streamingAssetsPath, so pointing it at the temporary
            // directory lets Bundle place their files there.
            Application.streamingAssetsPath = dir;
        }

        public void Dispose() { Directory.Delete(dir, true); }

        [Fact]
        public void AssetManagerKeepsResourcesByName()
        {
            // The cache is static, so it is emptied first to drop entries from other tests.
            AssetManager.RemoveAll();
            TextAsset a = new TextAsset("a"), b = new TextAsset("b");
            EngineHost.RegisterResource("Text/a", a);
            EngineHost.RegisterResource("b", b);

            // The two-argument form loads from the path and caches under the first name; the
            // one-argument form uses the name as the path.
            Assert.Same(a, AssetManager.Get<TextAsset>("first", "Text/a"));
            Assert.Same(b, AssetManager.Get<TextAsset>("b"));
            // A missing resource returns null and leaves no entry behind.
            Assert.Null(AssetManager.Get<TextAsset>("missing"));
            Assert.False(AssetManager.HasKey("missing"));
            // Cached under the name: a new asset at the path is not loaded again.
            EngineHost.RegisterResource("Text/a", new TextAsset("other"));
            Assert.Same(a, AssetManager.Get<TextAsset>("first", "Text/a"));

            // Remove drops one entry, and RemoveAll drops the rest.
            AssetManager.Remove("first");
            Assert.False(AssetManager.HasKey("first"));
            Assert.True(AssetManager.HasKey("b"));
            AssetManager.RemoveAll();
            Assert.False(AssetManager.HasKey("b"));
        }

        /// <summary>
        /// Bundle contents are found by object name, so each asset is named before it is
        /// registered.
        /// </summary>
        T Asset<T>(T asset, string name) where T : UnityEngine.Object { asset.name = name; return asset; }

        void Bundle(string file, params UnityEngine.Object[] assets)
        {
            // The empty file marks the bundle as present on disk; its contents come from the
            // registration that follows.
            File.WriteAllBytes(Path.Combine(dir, file), new byte[0]);
            AssetBundle.Register(file, assets);
        }

        /// <summary>
        /// Returns "pending", "resolved" or "rejected: " plus the message as seen after the given
        /// frames. With a log, the name and the result's first word are added when the chain ends,
        /// so zero-frame calls can queue several loads and the order can be read later.
        /// </summary>
        static string Settle(IPromise promise, List<string> log = null, string name = "", int frames = 3)
        {
            string result = "pending";
            promise.Then(() => result = "resolved").Catch(e => result = "rejected: " + e.Message)
                .Then(() => { if (log != null) log.Add(name + " " + result.Split(':')[0]); });
            Host.Frames(frames);
            return result;
        }

        [Fact]
        public void BundlesLoadTheirAssetsOrRejectAMissingFile()
        {
            TextAsset star = Asset(new TextAsset("*"), "star");
            // CreateBundle's name and variant give the file icons.hd; the material shows that
            // LoadObjects keeps only the requested type.
            Bundle("icons.hd", star, Asset(new TextAsset("o"), "moon"), Asset(new Material(Shader.Find("Sprites/Default")), "mat"));
            AssetBundleManager m = AssetBundleManager.Instance;
            List<string> loaded = new List<string>();
            BundleLoaded record = (asset, variant) => loaded.Add(asset + "." + variant);
            AssetBundleManager.Loaded += record;

            m.CreateBundle("ui", "icons", "hd");
            // A created bundle counts 0 objects until something loads into it.
            Assert.Equal(0, m.Count("ui"));
            Assert.Equal("resolved", Settle(m.LoadObjects("ui", typeof(TextAsset))));
            Assert.Equal(new[] { "icons.hd" }, loaded);
            // Two of the three assets are TextAssets, so the count is 2, and Loaded has fired once
            // with "icons.hd".
            Assert.Equal(2, m.Count("ui"));
            Assert.Same(star, m.Get<TextAsset>("ui", "star"));
            // LoadObjects takes the objects out without keeping the bundle itself open.
            Assert.False(m.HasBundle("ui"));

            m.CreateBundle("copy", "none", null);
            // CopyAssets shares the loaded objects, so the copy hands back the same instance.
            m.CopyAssets("ui", "copy");
            Assert.Same(star, m.Get<TextAsset>("copy", "star"));
            m.RemoveBundle("copy");
            // -1 marks an unknown id, unlike 0 for a known but empty bundle.
            Assert.Equal(-1, m.Count("copy"));

            Assert.Equal("resolved", Settle(m.LoadBundle("ui")));
            // LoadBundle keeps the bundle until UnloadBundle and fires Loaded a second time.
            Assert.True(m.HasBundle("ui"));
            m.UnloadBundle("ui");
            Assert.False(m.HasBundle("ui"));

            m.ReplaceBundle("ui", "icons", "sd");
            // ReplaceBundle points ui at icons.sd and clears its objects; no such file exists, so
            // both loads reject.
            Assert.Equal(0, m.Count("ui"));
            Assert.Equal("rejected: Failed to load AssetBundle.", Settle(m.LoadBundle("ui")));
            Assert.Equal("rejected: Failed to load objects.", Settle(m.LoadObjects("ui", typeof(TextAsset))));
            AssetBundleManager.Loaded -= record;
            // The failed loads raised no Loaded event, leaving only the two earlier entries.
            Assert.Equal(new[] { "icons.hd", "icons.hd" }, loaded);
        }

        [Fact]
        public void ObjectLoadsRunOneAtATimeAndAFailureDoesNotBlock()
        {
            Bundle("a", Asset(new TextAsset("a"), "a"));
            Bundle("b", Asset(new TextAsset("b"), "b"));
            AssetBundleManager m = AssetBundleManager.Instance;
            foreach (string id in new[] { "a", "missing", "b" }) m.CreateBundle(id, id, null);
            List<string> log = new List<string>();

            // Zero frames per call queues all three loads before any of them runs.
            Settle(m.LoadObjects("a", typeof(TextAsset)), log, "a", 0);
            Settle(m.LoadObjects("missing", typeof(TextAsset)), log, "missing", 0);
            Settle(m.LoadObjects("b", typeof(TextAsset)), log, "b", 0);
            Host.Frames(2);
            // After two frames only the first load has finished, so loads do not overlap.
            Assert.Equal(new[] { "a resolved" }, log);
            Host.Frames(20);
            // The missing file rejects, and the queue still moves on to b.
            Assert.Equal(new[] { "a resolved", "missing rejected", "b resolved" }, log);
            Assert.Equal(1, m.Count("b"));
        }
    }

    [Collection("Engine")]
    public class ScreenshotTests : IDisposable
    {
        readonly string dir = Host.TempDir();
        readonly UISceneCamera shots;

        public ScreenshotTests()
        {
            EngineHost.Reset();
            // The screen is 1080 by 1920, and a camera tagged MainCamera exists for the component
            // to render with.
            Screen.width = 1080;
            Screen.height = 1920;
            GameObject cam = new GameObject("Main Camera");
            cam.tag = "MainCamera";
            cam.AddComponent<Camera>();
            shots = new GameObject("Shots").AddComponent<UISceneCamera>();
            shots.Folder = dir;
            // With the counter on, file names end in a three-digit number, which the next test
            // checks as _001.
            shots.SaveNameCounter = true;
            UISceneCamera.AspectRatio tall = new UISceneCamera.AspectRatio { Aspect = "9:16" };
            tall.Resolutions.Add(new UISceneCamera.Resolution { Width = 1080, Height = 1920 });
            // The 16:9 entry has no resolutions; the 9:16 entry matches the 1080 by 1920 screen.
            shots.ResolutionList.Add(new UISceneCamera.AspectRatio { Aspect = "16:9" });
            shots.ResolutionList.Add(tall);
        }

        public void Dispose() { Directory.Delete(dir, true); }

        /// <summary>
        /// Checks the four leading bytes of the PNG signature, then reads width and height from the
        /// IHDR header as big-endian numbers. Only their low two bytes are used, which is enough
        /// for sizes below 65536.
        /// </summary>
        static void AssertPng(string path, int width, int height)
        {
            byte[] png = File.ReadAllBytes(path);
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, png[..4]);
            Assert.Equal(width, (png[18] << 8) | png[19]);
            Assert.Equal(height, (png[22] << 8) | png[23]);
        }

        [Fact]
        public void KeyPressSavesTheScreenshotAsPng()
        {
            // A second resolution in the matching ratio makes one key press write two files.
            shots.ResolutionList[1].Resolutions.Add(new UISceneCamera.Resolution { Width = 720, Height = 1280 });
            EngineHost.PressKey(KeyCode.S);
            EngineHost.Frame(0.1f);
            string file = shots.ScreenShotName(1080, 1920);
            Assert.EndsWith("screenshot_1080x1920_001.png", file);
            AssertPng(file, 1080, 1920);
            AssertPng(shots.ScreenShotName(720, 1280), 720, 1280);   // each resolution rendered at its size
        }

        [Fact]
        public void ThumbnailIsSavedToItsSlot()
        {
            // Slot 7's file is removed first, so an old thumbnail cannot pass the check.
            string file = UISceneCamera.SnapShotName(7);
            File.Delete(file);
            UISceneCamera.TakeThumbnail();
            EngineHost.Frame(0.1f);
            UISceneCamera.SaveThumbnail(7);
            // The thumbnail is 540 by 960, half of each screen side.
            AssertPng(file, 540, 960);
            File.Delete(file);
        }

        [Fact]
        public void AspectRatioHelpers()
        {
            // A ratio is accepted when width over height matches it; a string without a colon is
            // rejected.
            Assert.True(UISceneCamera.IsValidAspectRatio("16:9", 1920, 1080));
            Assert.False(UISceneCamera.IsValidAspectRatio("4:3", 1920, 1080));
            Assert.False(UISceneCamera.IsValidAspectRatio("16x9", 1920, 1080));
            // 1280 wide at 16:9 gives 1280 * 9 / 16 = 720, and an empty ratio gives 0.
            Assert.Equal(720, UISceneCamera.GetAspectRatioHeight("16:9", 1280));
            Assert.Equal(0, UISceneCamera.GetAspectRatioHeight("", 1280));
        }

        // ShotCount shots, ShotRepeatTime apart after ShotDelay; a press while shooting is ignored.
        [Fact]
        public void ShotCountLimitsARepeatingSeries()
        {
            shots.ShotCount = 3;
            shots.ShotDelay = 1;
            shots.ShotRepeatTime = 1;
            Func<int> saved = () => Directory.GetFiles(dir).Length;

            // In 0.5 s steps, the second press at 0.5 s is ignored. Nothing is saved by 1 s, the
            // first shot lands by 2 s and the third by 5 s, after which the repeat stops.
            EngineHost.PressKey(KeyCode.S);
            Host.Frames(1, 0.5f);
            EngineHost.PressKey(KeyCode.S);
            Host.Frames(1, 0.5f);
            Assert.Equal(0, saved());
            Host.Frames(2, 0.5f);
            Assert.Equal(1, saved());
            Host.Frames(6, 0.5f);
            Assert.Equal(3, saved());
            Assert.False(shots.IsInvoking("TakeScreenshot"));

            // A press after the series ends starts a new series of three, making six files.
            EngineHost.PressKey(KeyCode.S);
            Host.Frames(10, 0.5f);
            Assert.Equal(6, saved());
        }
    }

    [Collection("Engine")]
    public class OrientationTests
    {
        [Fact]
        public void LandscapeTurnsMoveTheOffsetsAndRaiseTheEventOnce()
        {
            EngineHost.Reset();
            // Starting in portrait makes the first landscape turn count as a change.
            Screen.orientation = ScreenOrientation.Portrait;
            GameObject go = new GameObject("Panel", typeof(RectTransform));
            UIRectTransformSetup setup = go.AddComponent<UIRectTransformSetup>();
            setup.LeftOffset = 10;
            setup.RightOffset = 20;
            setup.TopOffset = 30;
            setup.BottomOffset = 40;
            RectTransform rect = (RectTransform)go.transform;
            List<ScreenOrientation> seen = new List<ScreenOrientation>();
            OnOrientationChanged changed = o => seen.Add(o);
            UIRectTransformSetup.OrientationChanged += changed;
            try
            {
                Screen.orientation = ScreenOrientation.LandscapeLeft;
                // Several frames give the component time to notice the new orientation.
                Host.Frames(4);
                Assert.Equal(new Vector2(10, 40), rect.offsetMin);
                // Landscape left puts left and bottom (10, 40) in offsetMin, and the negated right
                // and top (-20, -30) in offsetMax.
                Assert.Equal(new Vector2(-20, -30), rect.offsetMax);

                Screen.orientation = ScreenOrientation.LandscapeRight;
                Host.Frames(4);
                Assert.Equal(new Vector2(20, 30), rect.offsetMin);
                // Landscape right swaps the sides: right and top go to offsetMin, and the negated
                // left and bottom to offsetMax.
                Assert.Equal(new Vector2(-10, -40), rect.offsetMax);
                Host.Frames(4);
                // Further frames without a turn add no event, so each change is reported once.
                Assert.Equal(new[] { ScreenOrientation.LandscapeLeft, ScreenOrientation.LandscapeRight }, seen);
            }
            finally
            {
                // The event is static, so the handler is removed and portrait restored even when
                // an assertion fails.
                UIRectTransformSetup.OrientationChanged -= changed;
                Screen.orientation = ScreenOrientation.Portrait;
            }
        }
    }

    [Collection("Engine")]
    public class HelpPanelTests
    {
        [Fact]
        public void NextPagesThenCloseOnTheLastPage()
        {
            EngineHost.Reset();
            HelpPanel panel = new GameObject("Help").AddComponent<HelpPanel>();
            panel.buttonText = new GameObject("Button").AddComponent<TextMeshProUGUI>();
            HorizontalScrollSnap snap = new GameObject("Scroll").AddComponent<HorizontalScrollSnap>();
            snap.content = new GameObject("Content").transform;
            Transform marks = new GameObject("Marks").transform;
            for (int i = 0; i < 3; i++)
            {
                new GameObject("Page").transform.SetParent(snap.content, false);
                // Three pages and three markers are created; the first marker is the one the panel
                // moves.
                new GameObject(i == 0 ? "Mark" : "Dot").transform.SetParent(marks, false);
            }
            panel.pageMark = marks.GetChild(0);
            panel.horizontal = snap;
            // The persistent listener forwards each page change of the scroll snap to the panel.
            snap.OnSelectionPageChangedEvent.AddPersistentListener(page => panel.PageChange());

            // The cast picks the Show overload that takes a callback.
            panel.Show((UnityEngine.Events.UnityAction)null);
            Assert.Equal("NEXT", panel.buttonText.text);
            panel.Next();
            // The marker follows the page through its sibling index.
            Assert.Equal(1, panel.pageMark.GetSiblingIndex());
            Assert.Equal("NEXT", panel.buttonText.text);
            panel.Next();
            Assert.Equal(2, panel.pageMark.GetSiblingIndex());
            Assert.Equal("CLOSE", panel.buttonText.text);
            panel.Next();
            Assert.False(panel.gameObject.activeSelf);
            // Next on the last page closes the panel, and the page stays at 2.
            Assert.Equal(2, snap.CurrentPage);
        }
    }

    [Collection("Engine")]
    public class HapticTests
    {
        /// <summary>
        /// The options run from OFF to ALL, and each holds the level that is saved when it is
        /// chosen.
        /// </summary>
        static readonly HapticOption[] Options =
        {
            new HapticOption { name = "OFF", value = HapticFeedbackLevel.None },
            new HapticOption { name = "MENU", value = HapticFeedbackLevel.Menu },
            new HapticOption { name = "GAME", value = HapticFeedbackLevel.GameAll },
            new HapticOption { name = "ALL", value = HapticFeedbackLevel.All },
        };

        readonly HapticFeedback haptics = HapticFeedback.Instance;

        // The calls sent to Java objects while act runs, as "method(args)".
        static List<string> JavaCalls(Action act)
        {
            // Keeps only calls on Java objects and strips everything up to the last dot, so each
            // logged call reads as method(args).
            return Host.Logged(act).FindAll(m => m.StartsWith("AndroidJavaObject:")).ConvertAll(m => m.Substring(m.LastIndexOf('.') + 1));
        }

        public HapticTests()
        {
            EngineHost.Reset();
            // UseHapticFeedback is static and one test turns it off, so every test turns it on
            // again.
            HapticFeedback.UseHapticFeedback = true;
        }

        [Fact]
        public void OptionsCycleAndSaveTheLevel()
        {
            HapticFeedback.HapticLevel = HapticFeedbackLevel.GameAll;
            HapticFeedback.InitOptions(Options);
            // InitOptions selects the option whose level was saved: GAME, at index 2.
            Assert.Equal(2, HapticFeedback.HapticOptionIndex);

            HapticFeedback.NextOption();
            Assert.Equal(HapticFeedbackLevel.All, HapticFeedback.HapticLevel);
            HapticFeedback.NextOption();
            // NextOption wraps from the last option to the first.
            Assert.Equal(0, HapticFeedback.HapticOptionIndex);
            Assert.Equal(HapticFeedbackLevel.None, HapticFeedback.HapticLevel);
            HapticFeedback.PrevOption();
            // PrevOption wraps from the first option back to ALL.
            Assert.Equal("ALL", HapticFeedback.CurrOption.name);

            HapticFeedback.SetOption(1);
            // An index outside the four options is ignored, so MENU stays chosen.
            HapticFeedback.SetOption(9);
            Assert.Equal("MENU", HapticFeedback.CurrOption.name);
            Assert.Equal(HapticFeedbackLevel.Menu, HapticFeedback.HapticLevel);   // saved
        }

        // The one-shot lengths go to the vibrator only for levels the chosen option holds.
        [Fact]
        public void VibrateByLevelSendsOneShotsOnlyWhenTheLevelIsOn()
        {
            HapticFeedback.InitOptions(Options);
            HapticFeedback.SetOption(1);
            // Under MENU, only the Menu-level LIGHT call reaches the vibrator, with length 40.
            Assert.Equal(new[] { "vibrate(40)" }, JavaCalls(() =>
            {
                haptics.vibrate(HapticFeedbackType.LIGHT, HapticFeedbackLevel.Menu);
                haptics.vibrate(HapticFeedbackType.HEAVY, HapticFeedbackLevel.GameMax);
            }));

            HapticFeedback.SetOption(2);
            // Under GAME, the game levels pass, MEDIUM as 60 and HEAVY as 80, while the Menu-level
            // call is dropped.
            Assert.Equal(new[] { "vibrate(60)", "vibrate(80)" }, JavaCalls(() =>
            {
                haptics.vibrate(HapticFeedbackType.MEDIUM, HapticFeedbackLevel.GameMin);
                haptics.vibrate(HapticFeedbackType.HEAVY, HapticFeedbackLevel.GameMax);
                haptics.vibrate(HapticFeedbackType.LIGHT, HapticFeedbackLevel.Menu);
            }));

            HapticFeedback.UseHapticFeedback = false;
            // With haptics off, nothing is sent at any level.
            Assert.Empty(JavaCalls(() => haptics.vibrate(HapticFeedbackType.HEAVY, HapticFeedbackLevel.GameMax)));
            HapticFeedback.UseHapticFeedback = true;
        }

        [Fact]
        public void PatternIsPlayedOnce()
        {
            // The component must exist for HapticPattern.Instance to be found.
            new GameObject("Haptics").AddComponent<HapticPattern>();
            // A repeat index of -1 is Android's value for playing a pattern once.
            Assert.Equal(new[] { "vibrate([0, 100, 50, 100], -1)" },
                JavaCalls(() => HapticPattern.Instance.Vibrate(new long[] { 0, 100, 50, 100 })));
        }
    }
}
