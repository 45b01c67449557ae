/*
 * Runs xUnit tests against a simulated engine host. Every test class derives from EngineTest,
 * which resets the host before and after each test and restores a 1080x1920 screen with no
 * safe-area override. Tests build objects inside EngineHost.Build or add components directly, then
 * step frames through Host.Frames. They compare transforms, anchors, camera settings or colours
 * with the values the components should derive. All classes share the "Engine" collection, so
 * xUnit runs them one after another rather than in parallel; this matters because the screen, the
 * host and some component statics are global.
 */
using System;
using System.Reflection;
using CyveTix.Game.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Issue 2's layout jobs: the safe-area canvases and rects, camera fitting, auto sizing, rotation and
// blinking in the framework's UI, and the game's small effect and canvas parts.
namespace LayoutTests;

static class Ext
{
    /// <summary>
    /// Adds a component to the GameObject that owns c, so helpers can chain calls such as
    /// Rect(...).Add&lt;T&gt;().
    /// </summary>
    public static T Add<T>(this Component c) where T : Component { return c.gameObject.AddComponent<T>(); }
}

/// <summary>
/// Base for every test class here. The constructor and Dispose both reset EngineHost, so objects,
/// frame callbacks and collected exceptions do not carry over between tests.
/// </summary>
public abstract class EngineTest : IDisposable
{
    protected EngineTest() { EngineHost.Reset(); }

    public void Dispose()
    {
        EngineHost.Reset();
        // Dispose restores the 1080x1920 screen, so the next test starts from the default portrait
        // size even if it never calls Screen.
        UnityEngine.Screen.width = 1080;
        UnityEngine.Screen.height = 1920;
        // Back to "the whole screen unless the host sets one".
        typeof(Screen).GetField("safe", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
    }

    /// <summary>
    /// Sets size and safe area together. Tests call it before building, so components that read the
    /// safe area when they are created see the new values.
    /// </summary>
    protected static void Screen(int w, int h, Rect safe)
    {
        UnityEngine.Screen.width = w;
        UnityEngine.Screen.height = h;
        UnityEngine.Screen.safeArea = safe;
    }

    protected static RectTransform Rect(string name, Transform parent = null)
    {
        // The RectTransform is requested at construction so that go.transform can be cast on
        // return. Passing false to SetParent keeps the local values instead of the world position.
        GameObject go = new GameObject(name, typeof(RectTransform));
        if (parent != null) go.transform.SetParent(parent, false);
        return (RectTransform)go.transform;
    }

    protected static Camera Cam(string tag = "Untagged")
    {
        GameObject go = new GameObject("Camera");
        // Tests that need Camera.main pass "MainCamera"; the default tag keeps canvas cameras out
        // of that lookup.
        go.tag = tag;
        return go.AddComponent<Camera>();
    }

    // A canvas whose scaler has the given reference resolution, drawn by a camera of ortho size 5.
    protected static Canvas Canvas(Vector2 reference, float match = 0)
    {
        Canvas canvas = Rect("Canvas").Add<Canvas>();
        canvas.worldCamera = Cam();
        CanvasScaler scaler = canvas.Add<CanvasScaler>();
        scaler.referenceResolution = reference;
        scaler.matchWidthOrHeight = match;
        return canvas;
    }

    protected static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.001f)
    {
        // Compares by distance rather than per component, so one tolerance covers all axes.
        // Vector2 arguments arrive with z = 0, and the failure message shows both vectors.
        Assert.True(Vector3.Distance(expected, actual) < tolerance, expected + " != " + actual);
    }
}

[Collection("Engine")]
public class SafeAreaTests : EngineTest
{
    // A canvas with SafeArea and SafeWide children, on a screen whose safe area has a bottom inset of 0.05.
    static (UISafeArea, UISafeAreaTransform, UISafeAreaTransform) SafeCanvas()
    {
        // The safe area starts 96 px up a 1920 px screen, an inset of 96 / 1920 = 0.05, which
        // gives the 0.95 factor in the expected values below.
        Screen(1080, 1920, new Rect(0, 96, 1080, 1824));
        (UISafeArea, UISafeAreaTransform, UISafeAreaTransform) r = default;
        EngineHost.Build(() =>
        {
            Canvas canvas = Canvas(new Vector2(1080, 1920));
            r.Item2 = Rect("SafeArea", canvas.transform).Add<UISafeAreaTransform>();
            r.Item3 = Rect("SafeWide", canvas.transform).Add<UISafeAreaTransform>();
            r.Item1 = canvas.Add<UISafeArea>();
        });
        return r;
    }

    [Fact]
    public void SafeAreaEnlargesTheCanvasAndShiftsContentAndCamera()
    {
        (UISafeArea area, UISafeAreaTransform safe, UISafeAreaTransform wide) = SafeCanvas();
        // Nothing is applied at build time; the first frame does the work and sets Initialized.
        Assert.False(area.Initialized);

        Host.Frames(1);

        Camera cam = area.GetComponent<Canvas>().worldCamera;
        Assert.True(area.Initialized);
        // The reference height becomes 1920 / 0.95 ≈ 2021.05. Half of the extra 101.05 is the
        // 50.526 shift of both children. The ortho size grows by the same factor (5 / 0.95 ≈
        // 5.263), and the camera y drops by half of 50.526.
        Near(new Vector2(1080, 1920 / 0.95f), area.ReferenceResolution, 0.01f);
        Near(new Vector2(0, 50.526f), safe.Position);
        Near(new Vector2(0, 50.526f), wide.Position);
        Assert.Equal(5.263f, cam.orthographicSize, 3);
        Near(new Vector3(0, -25.263f, 0), cam.transform.position);
    }

    [Fact]
    public void SafeAreaChangeRecalculatesFromTheDesignValues()
    {
        (UISafeArea area, UISafeAreaTransform safe, _) = SafeCanvas();
        Host.Frames(1);

        // Going back to a full-screen safe area must restore the design values exactly. The
        // recalculation therefore starts from the stored 1080x1920 design, not from the already
        // enlarged resolution.
        Screen(1080, 1920, new Rect(0, 0, 1080, 1920));
        Host.Frames(1);

        Camera cam = area.GetComponent<Canvas>().worldCamera;
        Near(new Vector2(1080, 1920), area.ReferenceResolution);
        Near(Vector2.zero, safe.Position);
        Assert.Equal(5f, cam.orthographicSize, 4);
        Near(Vector3.zero, cam.transform.position);
    }

    [Fact]
    public void SafeAreaConnectCopiesTheResolutionOnceReady()
    {
        UISafeArea area = SafeCanvas().Item1;
        CanvasScaler other = null;
        EngineHost.Build(() =>
        {
            other = Rect("Overlay").Add<CanvasScaler>();
            other.referenceResolution = new Vector2(1080, 1920);
            other.Add<UISafeAreaConnect>().safeArea = area;
        });

        // Two frames give UISafeArea its first update before the overlay's resolution is checked.
        Host.Frames(2);
        Near(area.ReferenceResolution, other.referenceResolution);

        // After the safe area changes, the overlay still holds the enlarged value, so the copy
        // happens once and is not refreshed.
        Screen(1080, 1920, new Rect(0, 0, 1080, 1920));
        Host.Frames(2);
        Near(new Vector2(1080, 1920 / 0.95f), other.referenceResolution, 0.01f);
    }

    [Fact]
    public void SafeRectFitsItsChildAndRefitsOnChange()
    {
        Screen(1000, 2000, new Rect(0, 100, 1000, 1800));
        RectTransform child = null;
        EngineHost.Build(() =>
        {
            Canvas canvas = Canvas(new Vector2(1000, 2000));
            child = Rect("SafeArea", canvas.transform);
            canvas.Add<UISafeRect>();
        });

        // Anchors are screen fractions: 100 / 2000 = 0.05 at the bottom and 1900 / 2000 = 0.95 at
        // the top, with the full width.
        Host.Frames(1);
        Near(new Vector2(0, 0.05f), child.anchorMin);
        Near(new Vector2(1, 0.95f), child.anchorMax);

        // Moving the inset to the sides refits on the next frame, giving 50 / 1000 = 0.05 and 950
        // / 1000 = 0.95 horizontally.
        Screen(1000, 2000, new Rect(50, 0, 900, 2000));
        Host.Frames(1);
        Near(new Vector2(0.05f, 0), child.anchorMin);
        Near(new Vector2(0.95f, 1), child.anchorMax);
    }

    [Fact]
    public void RectTransformSafeAreaAnchorsOnceInAwake()
    {
        Screen(1000, 2000, new Rect(44, 0, 956, 2000));
        RectTransform rt = Rect("Panel");
        // There is no Build and no frame, yet the anchors are set as soon as AddComponent returns,
        // so the work runs in Awake. The left edge is 44 / 1000 = 0.044 and the right edge is 1.
        rt.Add<UIRectTransformSafeArea>();

        Near(new Vector2(0.044f, 0), rt.anchorMin);
        Near(Vector2.one, rt.anchorMax);

        // A later full-screen safe area leaves the anchors alone, because this component never
        // recalculates.
        Screen(1000, 2000, new Rect(0, 0, 1000, 2000));
        Host.Frames(2);
        Near(new Vector2(0.044f, 0), rt.anchorMin);
    }

    [Fact]
    public void SafeAreaDataAddsItsInsetsOnlyWhenTheAssetExists()
    {
        Screen(1000, 2000, new Rect(0, 0, 1000, 2000));
        // Without a registered SafeAreaData resource, GetSafeArea returns the screen's own safe
        // area unchanged.
        Assert.Equal(new Rect(0, 0, 1000, 2000), UISafeAreaData.GetSafeArea());

        UISafeAreaData data = ScriptableObject.CreateInstance<UISafeAreaData>();
        // The asset's private fields, as its inspector sets them.
        foreach ((string field, float v) in new[] { ("LSize", 10f), ("RSize", 5f), ("TSize", 30f), ("BSize", 20f) })
            typeof(UISafeAreaData).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(data, v);
        EngineHost.RegisterResource("SafeAreaData", data);

        // Each inset shrinks the screen rect: x = 10, y = 20 from the bottom, width 1000 - 10 - 5
        // = 985 and height 2000 - 20 - 30 = 1950.
        Assert.Equal(new Rect(10, 20, 985, 1950), UISafeAreaData.GetSafeArea());
        ScriptableObject.DestroyImmediate(data); // drops the cached asset for later tests
    }
}

[Collection("Engine")]
public class UILayoutTests : EngineTest
{
    /// <summary>
    /// In the width case, 10 world units times 540 / 1080 gives an ortho size of 5. The height case
    /// expects 10 × 750 / 540 ≈ 13.889.
    /// </summary>
    [Theory]
    [InlineData(UICameraOrthoFitter.Match.Width, 0f, 10f * 540 / 1080)]
    [InlineData(UICameraOrthoFitter.Match.Height, 0.5f, 10f * 750 / 540)]
    public void OrthoFitterSizesTheCameraToTheRect(UICameraOrthoFitter.Match match, float matchWH, float expected)
    {
        UICameraOrthoFitter fitter = null;
        EngineHost.Build(() =>
        {
            fitter = new GameObject("Fitter").AddComponent<UICameraOrthoFitter>();
            fitter.canvas = Canvas(new Vector2(1080, 1920), matchWH);
            fitter.rectTransform = Rect("Board");
            fitter.rectTransform.sizeDelta = new Vector2(1080, 540);
            fitter.match = match;
            fitter.WorldUnits = 10;
        });
        int called = 0;

        // Initialize sizes the camera and invokes its callback exactly once, before returning.
        fitter.Initialize(() => called++);

        Assert.Equal(expected, fitter.canvas.worldCamera.orthographicSize, 4);
        Assert.Equal(1, called);
        // Execute calls its callback without a null check, so passing null throws.
        Assert.Throws<NullReferenceException>(() => fitter.Execute(null));
    }

    static UIRectToWorldScale RectToWorld(UIRectToWorldScale.Match match)
    {
        UIRectToWorldScale fit = null;
        EngineHost.Build(() =>
        {
            fit = new GameObject("Piece").AddComponent<UIRectToWorldScale>();
            fit.canvas = Canvas(new Vector2(1080, 1920));
            fit.rectTransform = Rect("Board");
            fit.rectTransform.sizeDelta = new Vector2(540, 960);
            // The z of 3 lets the test show that the component flattens the position to z = 0.
            fit.rectTransform.position = new Vector3(1, 2, 3);
            fit.match = match;
        });
        return fit;
    }

    [Theory]
    [InlineData(UIRectToWorldScale.Match.Width, 540f / 1080 * 10)]
    [InlineData(UIRectToWorldScale.Match.Height, 960f / 1080 * 10)]
    public void RectToWorldScaleMatchesTheRectAFrameLater(UIRectToWorldScale.Match match, float scale)
    {
        UIRectToWorldScale fit = RectToWorld(match);
        int called = 0;

        // Execute does not call back during the call itself; the scale and the callback wait for
        // the next frame.
        fit.Execute(() => called++);
        Assert.Equal(0, called);
        Host.Frames(1);

        Assert.Equal(1, called);
        // Width gives 540 / 1080 × 10 = 5 and height gives 960 / 1080 × 10 ≈ 8.889, applied
        // equally to all three axes.
        Assert.Equal(scale, fit.Scale, 4);
        Near(new Vector3(scale, scale, scale), fit.transform.localScale);
        Near(new Vector3(1, 2, 0), fit.transform.position);
    }

    [Fact]
    public void RectToWorldScaleDoesNothingWhileInactive()
    {
        UIRectToWorldScale fit = RectToWorld(UIRectToWorldScale.Match.Width);
        // A request made while inactive is dropped, not queued. Re-enabling later neither calls
        // back nor sets Scale, which stays 0.
        fit.IsActive = false;
        int called = 0;

        fit.Execute(() => called++);
        Host.Frames(2);
        fit.IsActive = true;
        Host.Frames(2);

        Assert.Equal(0, called);
        Assert.Equal(0f, fit.Scale);
    }

    [Fact]
    public void CameraAspectRatioKeepsTheMainCameraToItsSlice()
    {
        Screen(1920, 1080, new Rect(0, 0, 1920, 1080));
        Camera cam = Cam("MainCamera");
        EngineHost.Build(() =>
        {
            UICameraAspectRatio ar = new GameObject("Aspect").AddComponent<UICameraAspectRatio>();
            ar.minX = 0.25f;
            ar.maxX = 0.75f;
        });
        // minX 0.25 and maxX 0.75 give a viewport slice 0.5 wide, so the aspect is 0.5 × 1920 /
        // 1080 ≈ 0.889.
        Assert.Equal(new Rect(0.25f, 0, 0.5f, 1), cam.rect);
        Assert.Equal(0.5f * 1920 / 1080, cam.aspect, 4);

        // Overriding the aspect is undone within one frame, so the slice aspect is reapplied on
        // update.
        cam.aspect = 2;
        Host.Frames(1);
        Assert.Equal(0.5f * 1920 / 1080, cam.aspect, 4);
    }

    [Theory]
    [InlineData(true, true, 160, 50)]
    [InlineData(false, true, 500, 50)]
    [InlineData(true, false, 160, 400)]
    public void AutoSizeAddsTheChildrensPreferredSizes(bool width, bool height, float x, float y)
    {
        RectTransform rt = Rect("List");
        rt.sizeDelta = new Vector2(500, 400);
        foreach (Vector2 size in new[] { new Vector2(100, 30), new Vector2(60, 20) })
        {
            LayoutElement e = Rect("Item", rt).Add<LayoutElement>();
            e.preferredWidth = size.x;
            e.preferredHeight = size.y;
        }
        Rect("Plain", rt);
        EngineHost.Build(() =>
        {
            UIRectTransformAutoSize auto = rt.Add<UIRectTransformAutoSize>();
            auto.autoSizeWidth = width;
            auto.autoSizeHeight = height;
        });
        // The children of 100x30 and 60x20 add up to 160x50. The child without a LayoutElement
        // adds nothing, and an axis that is not auto-sized keeps its 500 or 400.
        Assert.Equal(new Vector2(x, y), rt.sizeDelta);
    }

    [Fact]
    public void ChildLayoutElementCopiesTheContentHeightAtStart()
    {
        RectTransform content = Rect("Content");
        content.sizeDelta = new Vector2(0, 240);
        LayoutElement layout = Rect("Item").Add<LayoutElement>();
        layout.Add<UIChildLayoutElement>().contentRect = content;
        Rect("NoLayout").Add<UIChildLayoutElement>().contentRect = content;

        // The height is copied only at start: 240, not the later 300. The object without a
        // LayoutElement throws, and the host records exactly one NullReferenceException instead of
        // stopping the test.
        Host.Frames(1);
        content.sizeDelta = new Vector2(0, 300);
        Host.Frames(1);

        Assert.Equal(240f, layout.preferredHeight);
        Assert.IsType<NullReferenceException>(Assert.Single(EngineHost.Exceptions));
    }

    [Theory]
    [InlineData(90f, true, 45f)]
    [InlineData(90f, false, 0f)] // no RectTransform: nothing turns
    public void ElementRotationSpinsARectAtItsSpeed(float speed, bool rect, float z)
    {
        Transform t = rect ? Rect("Spinner") : new GameObject("Spinner").transform;
        t.Add<UIElementRotation>().RotateSpeed = speed;

        // Two frames of 0.25 s at 90 degrees per second turn 45 degrees; a plain Transform stays
        // at 0.
        Host.Frames(2, 0.25f);

        Assert.Equal(z, t.eulerAngles.z, 2);
    }

    static Image Blink(int rounds)
    {
        Image image = Rect("Blink").Add<Image>();
        UIImageBlink blink = image.Add<UIImageBlink>();
        blink.rounds = rounds;
        // A linear curve over one second blends black to white, so the red channel equals the time
        // within the round.
        blink.animation = AnimationCurve.Linear(0, 0, 1, 1);
        blink.colors = new[] { Color.black, Color.white };
        return image;
    }

    [Fact]
    public void ImageBlinkBlendsAlongTheCurveAndRestsOnItsEnd()
    {
        Image image = Blink(1);

        // At 0.5 s into a one-second round, red is 0.5.
        Host.Frames(2, 0.25f);
        Assert.Equal(0.5f, image.color.r, 4);

        // At 1.25 s the single round is over and the colour rests on white. The component no
        // longer writes after that, so a red set by hand survives another frame.
        Host.Frames(3, 0.25f);
        Assert.Equal(Color.white, image.color);
        image.color = Color.red;
        Host.Frames(1, 0.25f);
        Assert.Equal(Color.red, image.color);
    }

    [Fact]
    public void ImageBlinkCarriesTheOvershootIntoTheNextRound()
    {
        Image image = Blink(2);

        // At 1.2 s with two rounds, the 0.2 s past the first round carries into the second instead
        // of restarting it, giving red 0.2.
        Host.Frames(2, 0.6f);

        Assert.Equal(0.2f, image.color.r, 4);
    }
}

[Collection("Engine")]
public class GamePartTests : EngineTest
{
    [Theory]
    [InlineData(1080, 1920, 0, 5f)]
    [InlineData(1000, 2000, 1, 6.25f)] // a ratio of exactly 2 counts as tall
    public void CanvasChangerPicksTheResolutionForTheScreenRatio(int w, int h, int index, float ortho)
    {
        // 1080x1920 has a ratio of about 1.78, so it picks the first resolution with ortho 5.
        // 1000x2000 has a ratio of 2, so it picks 1080x2400 and ortho becomes 5 × 2400 / 1920 =
        // 6.25.
        Screen(w, h, new Rect(0, 0, w, h));
        Camera cam = Cam("MainCamera");
        CanvasChanger changer = new GameObject("Changer").AddComponent<CanvasChanger>();
        changer.canvasScaler = Rect("Canvas").Add<CanvasScaler>();
        changer.resolutions = new[] { new Vector2(1080, 1920), new Vector2(1080, 2400) };
        changer.orthoBasic = 5;

        Host.Frames(1);

        Assert.Equal(changer.resolutions[index], changer.canvasScaler.referenceResolution);
        Assert.Equal(ortho, cam.orthographicSize, 4);
    }

    [Theory]
    [InlineData(0.5f, 0f, 1f, true)]
    [InlineData(-0.5f, 0.98f, 0f, false)]
    public void CameraShaderFadesOverOnePoint96Seconds(float speed, float from, float to, bool enabledAfter)
    {
        CameraShader shader = new GameObject("Camera").AddComponent<CameraShader>();
        shader.mat = new Material((Shader)null);
        // The component starts disabled; Fade enables it and sets the starting blend immediately.
        Assert.False(shader.enabled);
        int done = 0;

        // A positive speed fades from 0 up to 1 and stays enabled. A negative speed starts at
        // 0.98, goes to 0 and disables the component.
        shader.Fade(speed, () => done++);
        Assert.True(shader.enabled);
        Assert.Equal(from, shader.BlendValue);

        // Completion falls between 1.88 s and 2.04 s, and the callback runs exactly once.
        Host.Frames(47, 0.04f); // 1.88 s
        Assert.Equal(0, done);
        Host.Frames(4, 0.04f); // 2.04 s
        Assert.Equal(1, done);
        Assert.Equal(to, shader.BlendValue);
        Assert.Equal(enabledAfter, shader.enabled);
    }

    static ShowOptions Hint()
    {
        ShowOptions show = null;
        EngineHost.Build(() =>
        {
            show = Rect("Hint").Add<ShowOptions>();
            show.rt = (RectTransform)show.transform;
            show.pic = show.Add<Image>();
        });
        return show;
    }

    [Fact]
    public void ShowOptionsPulsesTheHint()
    {
        ShowOptions show = Hint();

        // At 1.5 s the hint scale is 1.5 on x and y with z at 0, and alpha is 0.5.
        Host.Frames(6, 0.25f);
        Assert.Equal(new Vector3(1.5f, 1.5f, 0), show.rt.localScale);
        Assert.Equal(0.5f, show.pic.color.a);

        Host.Frames(3, 0.25f); // past 2 it starts again at 1
        Assert.Equal(new Vector3(1, 1, 0), show.rt.localScale);
        Assert.Equal(1f, show.pic.color.a);
    }

    [Fact]
    public void ShowOptionsHidesOnceWatchedOrClosed()
    {
        try
        {
            // With the watched flag saved, a newly built hint is already inactive right after
            // Build.
            PlayerPrefs.SetInt("OptionsWatched", 1);
            Assert.False(Hint().gameObject.activeSelf);

            PlayerPrefs.DeleteKey("OptionsWatched");
            ShowOptions a = Hint(), b = Hint();
            Host.Frames(1);
            Assert.True(a.gameObject.activeSelf);

            // The static closeShow hides every instance, both a and b, on the next frame.
            ShowOptions.closeShow = true;
            Host.Frames(1);
            Assert.False(a.gameObject.activeSelf || b.gameObject.activeSelf);
        }
        finally
        {
            // The static flag and the saved key both outlive the test, so they are reset even when
            // an assertion fails.
            ShowOptions.closeShow = false;
            PlayerPrefs.DeleteKey("OptionsWatched");
        }
    }

    [Fact]
    public void RotateMarkTurnsAQuarterInAnEighthSecondThenReturns()
    {
        RotateMark mark = new GameObject("Mark").AddComponent<RotateMark>();
        // After 1/16 s the mark is halfway through its quarter turn, so -45 reads as 315. After
        // 1/8 s it is back at 0.
        mark.Rotate();

        Host.Frames(1, 1 / 16f);
        Assert.Equal(315f, mark.WorldRotation, 3);
        Host.Frames(1, 1 / 16f);
        Assert.Equal(0f, mark.WorldRotation, 3);

        // Without another Rotate call, frames leave a manually set rotation of 30 untouched.
        mark.WorldRotation = 30;
        Host.Frames(2, 1 / 16f);
        Assert.Equal(30f, mark.WorldRotation, 3);
    }

    [Theory]
    [InlineData("", false)]
    [InlineData("+2 combo", true)]
    public void GameNotifyShowsAndHidesThreeSecondsLater(string more, bool moreShown)
    {
        RectTransform rt = Rect("Notify");
        Animator animator = rt.Add<Animator>();
        GameNotify notify = rt.Add<GameNotify>();
        notify.textNotify = Rect("Text", rt).Add<TextMeshProUGUI>();
        notify.textNotifyMore = Rect("More", rt).Add<TextMeshProUGUI>();
        notify.moreText = notify.textNotifyMore.gameObject;

        // An empty second text hides the extra line; any other text shows it.
        notify.Show("Great", more);

        Assert.Equal("Great", notify.textNotify.text);
        Assert.Equal(more, notify.textNotifyMore.text);
        Assert.Equal(moreShown, notify.moreText.activeSelf);
        // After 2.5 s the animator is still in its show state; by 3 s it has switched to the hide
        // state.
        Host.Frames(5, 0.5f);
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("ShowNotify"));
        Host.Frames(1, 0.5f);
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("HideNotify"));
    }
}
