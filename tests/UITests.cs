/*
 * Tests the UI layer: scene history and the Escape key, faded scene transitions, dialog groups,
 * modal dialogs, timed notifications, the scene manager's start-up and the element list. Modal,
 * Note and Answering are small subclasses that expose protected members of UIModalDialog,
 * UINotification and UIElement to the tests. Each test starts from a reset engine host with the
 * static ModeChanged handler cleared. Time moves on through Host.Frames in 0.125 s steps, so the
 * waits in the code under test are counted in frames.
 */
using System.Collections.Generic;
using System.Reflection;
using CyveTix.Game.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

// The UI framework of 001_CyveTix: scene history and back key, scene transitions, dialogs,
// notifications, the scene manager's start-up, the element list, game modes and text lists.
namespace UITests
{
    // Reach the protected members a concrete dialog or notification would use.
    public class Modal : UIModalDialog
    {
        /// <summary>
        /// The callback is set before Show so that the first response has somewhere to go;
        /// HideDialog destroys the object, so a dialog that has answered is gone afterwards.
        /// </summary>
        public void Open(UnityAction<int> response) { callbackResponse = response; Show(); }
        protected override void HideDialog() { Destroy(gameObject); }
    }

    /// <summary>
    /// Counts calls to the panel hooks and models the message queue as a counter: HasMessage is
    /// true while queued is above zero, and SetMessage takes one off.
    /// </summary>
    public class Note : UINotification
    {
        public int shown, hidden, queued;
        /// <summary>
        /// Fills the protected time, position and callback before Show reads them.
        /// </summary>
        public void Open(float time, NotifyPosition at, UnityAction done) { NotifyTime = time; NotifyPos = at; Callback = done; Show(); }
        public void End() { Delete(); }
        protected override void ShowPanel() { shown++; }
        protected override void HidePanel() { hidden++; }
        protected override bool HasMessage() { return queued > 0; }
        protected override void SetMessage() { queued--; }
    }

    /// <summary>
    /// Execute runs the action at once; the plain UIElement does not, so a scene manager holding
    /// one never finishes initialising.
    /// </summary>
    public class Answering : UIElement
    {
        public override void Execute(UnityAction action) { action(); }
    }

    [Collection("Engine")]
    public class UITests
    {
        public UITests()
        {
            EngineHost.Reset();
            // ModeChanged is static, so a handler added in one test would otherwise still be
            // attached in the next.
            GameUIController.ModeChanged = null;
        }

        // The back event's inspector listeners, as a scene sets them.
        static UnityEvent Back(System.Type type, object owner)
        {
            // Reads the private m_BackButton event so that tests can add persistent listeners the
            // way the inspector would.
            return (UnityEvent)type.GetField("m_BackButton", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        static UIScene Scene(string name, List<string> log)
        {
            UIScene scene = new GameObject(name).AddComponent<UIScene>();
            // A null log leaves the scene without a persistent listener, so it does not answer the
            // back key.
            if (log != null) Back(typeof(UIScene), scene).AddPersistentListener(() => log.Add(name));
            return scene;
        }

        static Event Escape()
        {
            // Sends Escape as a key-down GUI event and runs one frame; the returned event's type
            // becomes Used only if a listener took it.
            Event e = new Event { type = EventType.KeyDown, keyCode = KeyCode.Escape };
            EngineHost.SendGUIEvent(e);
            Host.Frames(1, 0.125f);
            return e;
        }

        [Fact]
        public void SceneHistoryTrimsBackToARevisitedScene()
        {
            UIManager ui = UIManager.Instance;
            Assert.Equal("", ui.CurrentScene);
            // Revisiting B trims the history back to it, so A, B, C, B leaves A then B.
            foreach (string s in new[] { "A", "B", "C", "B" }) ui.AddScene(s);
            Assert.Equal(("B", "A"), (ui.CurrentScene, ui.PreviousScene));
            ui.DelScene();
            Assert.Equal(("A", ""), (ui.CurrentScene, ui.PreviousScene));
            ui.DelScene();
            // A delete on an already empty history does nothing, and the current scene stays
            // empty.
            ui.DelScene();
            Assert.Equal("", ui.CurrentScene);
        }

        [Fact]
        public void BackKeyGoesToTheNewestListenerOnlyIfItHasAnInspectorListener()
        {
            List<string> log = new List<string>();
            Scene("menu", log);
            UIScene top = Scene("top", log);
            UIScene code = Scene("code", null);
            Back(typeof(UIScene), code).AddListener(() => log.Add("code"));
            Assert.Equal(EventType.KeyDown, Escape().type); // not taken, not passed down
            code.gameObject.SetActive(false);               // OnDisable stops listening
            // With code disabled, top is now the newest listener and takes the key.
            Assert.Equal(EventType.Used, Escape().type);
            top.gameObject.SetActive(false);
            Escape();
            // The run-time listener on code never ran, and menu took the third Escape once top was
            // disabled too.
            Assert.Equal(new[] { "top", "menu" }, log);
        }

        static void RunTransition()
        {
            // Capped at 100 frames, which is 12.5 s at 0.125 s a frame.
            for (int i = 0; i < 100 && Object.FindObjectOfType<UISceneTransition>() != null; i++) Host.Frames(1, 0.125f);
        }

        // Registers two scenes and goes to the first.
        static void TwoScenes()
        {
            EngineHost.RegisterScene("Menu", () => Scene("menu", null));
            EngineHost.RegisterScene("Game", () => Scene("game", null));
            UIScene.LoadScene("Menu", null, 0.5f);
            RunTransition();
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void TransitionLoadsWhileOpaqueThenFadesBack(bool additive)
        {
            TwoScenes();
            List<string> log = new List<string>();
            SceneTransitionStateChanged record = (s, state) => log.Add(state + ":" + (s == null ? "" : s.name));
            UISceneTransition.StateChanged += record;
            try
            {
                if (additive) UIScene.LoadSceneAdditive("Game", Color.red, 0.5f);
                else UIScene.LoadScene("Game", Color.red, 0.5f);
                UIScene.LoadScene("Other");               // ignored while one runs
                RunTransition();
            }
            finally { UISceneTransition.StateChanged -= record; }
            // The fade covers the old scene, the new scene loads while the screen is opaque, the
            // fade then clears over it, and Changed is raised last.
            Assert.Equal(new[] { "FadeIn:menu", "Opaque:menu", "FadeOut:game", "Transparent:game", "Changed:game" }, log);
            Assert.Equal(additive, GameObject.Find("menu") != null);
            // An additive load keeps menu and leaves LastScene null, while a plain load records
            // Menu there.
            Assert.Equal(("Game", "Menu", additive ? null : "Menu"), (UIScene.CurrentScene, UIScene.PreviousScene, UIScene.LastScene));
            if (additive)
            {
                // Back among additive scenes unloads the scene being left.
                UIScene.LoadSceneAdditive("", null, 0.5f);
                RunTransition();
                Assert.Null(GameObject.Find("game"));
                Assert.Single(Object.FindObjectsOfType<UIScene>());
                Assert.Equal("Menu", UIScene.CurrentScene);
            }
        }

        [Fact]
        public void GoBackLoadsThePreviousSceneAndPopsHistory()
        {
            TwoScenes();
            UIScene.LoadScene("Game", null, 0.5f);
            RunTransition();
            UIScene.GoBack();
            RunTransition();
            Assert.NotNull(GameObject.Find("menu"));
            Assert.Null(GameObject.Find("game"));
            Assert.Equal(("Menu", ""), (UIScene.CurrentScene, UIScene.PreviousScene));
            UIScene.GoBack();                             // nothing before: no load, history popped
            Assert.Null(Object.FindObjectOfType<UISceneTransition>());
            Assert.Equal("", UIScene.CurrentScene);
        }

        static UISimpleDialogGroup Group(out UISimpleDialog dialog)
        {
            UISimpleDialogGroup group = null;
            UISimpleDialog d = dialog = new GameObject("Pause").AddComponent<UISimpleDialog>();
            EngineHost.Build(() =>
            {
                group = new GameObject("Dialogs").AddComponent<UISimpleDialogGroup>();
                // The dialog is registered under the key pause, the only key these tests find.
                group.items.Add(new UISimpleDialogGroup.UIDialogItem { key = "pause", dialog = d });
            });
            return group;
        }

        [Fact]
        public void DialogGroupShowsByKeyAndHideCallsBack()
        {
            UISimpleDialogGroup group = Group(out UISimpleDialog dialog);
            Assert.False(group.IsActive);                 // Init hid it
            List<string> log = new List<string>();
            group.Show("pause", () => log.Add("closed"));
            Assert.True(group.IsActiveDialog("pause"));
            dialog.Hide();
            // Hide reports 0 to an int callback.
            group.Show("pause", new Dictionary<string, object>(), (int r) => log.Add("result " + r));
            dialog.Hide();                                // the earlier plain action runs too
            group.Show("pause", () => log.Add("escaped"));
            EngineHost.PressKey(KeyCode.Escape);
            Host.Frames(1, 0.125f);                                    // Escape closes without calling back
            Assert.False(group.IsActive);
            // The escaped action never runs, while the first action runs on both hides.
            Assert.Equal(new[] { "closed", "closed", "result 0" }, log);
        }

        [Fact]
        public void MissingDialogKeyCallsBackAtOnce()
        {
            UISimpleDialogGroup group = Group(out _);
            bool done = false;
            int result = 0;
            // An unknown key reports at once: a plain action runs and an int callback receives -1.
            group.Show("none", () => done = true);
            group.Show("none", (int r) => result = r);
            Assert.Equal((true, -1), (done, result));
        }

        static Modal MakeModal()
        {
            GameObject go = new GameObject("Modal");
            // The Background child is where the modal sets its dimming colour.
            new GameObject("Background").AddComponent<Image>().transform.SetParent(go.transform, false);
            // Alpha starts at 1 so that the test can see Show set it to 0.
            go.AddComponent<CanvasGroup>().alpha = 1f;
            return go.AddComponent<Modal>();
        }

        [Theory]
        [InlineData("answer", 2)]
        [InlineData("destroy", -1)]
        [InlineData("back", 0)]                           // the back key reaches it over the scene
        public void ModalDialogReportsTheFirstResponseWhenGone(string end, int expected)
        {
            List<string> log = new List<string>();
            Scene("menu", log);
            Modal m = MakeModal();
            Back(typeof(UIModalDialog), m).AddPersistentListener(() => m.SendResponse(0));
            List<int> got = new List<int>();
            m.Open(got.Add);
            Assert.True(UIModalDialog.IsOpen);
            Assert.Equal(0f, m.GetComponent<CanvasGroup>().alpha);
            // The background is dimmed to 180 out of 255 alpha.
            Assert.Equal(180 / 255f, m.transform.Find("Background").GetComponent<Image>().color.a, 4);
            Host.Frames(1, 0.125f);                                    // Start registers it for the back key
            // Only the first response counts: 2 is reported and 3 is ignored.
            if (end == "answer") { m.SendResponse(2); m.SendResponse(3); }
            else if (end == "destroy") Object.Destroy(m.gameObject);
            else Escape();
            Host.Frames(1, 0.125f);
            Assert.Equal(new[] { expected }, got);
            Assert.False(UIModalDialog.IsOpen);
            // The menu scene behind the modal never received the back key.
            Assert.Empty(log);
        }

        [Fact]
        public void NotificationHidesAfterItsTimeThenGoesOrShowsTheNext()
        {
            GameObject go = new GameObject("Note");
            Animator animator = go.AddComponent<Animator>();
            Note note = go.AddComponent<Note>();
            note.queued = 1;
            int done = 0;
            // Bottom is expected to set the animator's Position parameter to 3.
            note.Open(2f, UINotification.NotifyPosition.Bottom, () => done++);
            Assert.Equal((3, true), (animator.GetInteger("Position"), animator.GetBool("Visible")));
            // 19 frames are 2.375 s; the panel hides on the 20th frame, at 2.5 s.
            Host.Frames(19, 0.125f);
            Assert.True(animator.GetBool("Visible"));
            Host.Frames(1, 0.125f);                                    // NotifyTime + 0.5 s
            Assert.False(animator.GetBool("Visible"));
            Assert.Equal((1, 1), (note.shown, note.hidden));
            // With one message queued, the first End takes it and returns the animator to idle;
            // the callback runs once and the note survives.
            note.End();
            Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("NotifyPanel_Idle"));
            Assert.Equal((1, 0), (done, note.queued));
            Assert.False(note == null);
            // With the queue now empty, the second End runs the callback again and destroys the
            // note, which shows after one frame.
            note.End();
            Host.Frames(1, 0.125f);
            Assert.Equal((true, 2), (note == null, done));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void SceneManagerIsInitializedOnceEveryElementAnswers(bool answers)
        {
            UISceneManager manager = new GameObject("UISceneManager").AddComponent<UISceneManager>();
            GameObject element = new GameObject("Element");
            manager.uiElements.Add(answers ? element.AddComponent<Answering>() : element.AddComponent<UIElement>());
            Assert.False(manager.Initialized);
            Host.Frames(1, 0.125f);
            // The manager counts as initialised only after one frame, and only when every element
            // has answered.
            Assert.Equal(answers, manager.Initialized);
        }

        [Fact]
        public void ElementListFindsByExactTypeAndCreatesCopies()
        {
            // Destroying the loaded list leaves Elements null, so the next lookup loads the
            // resource registered below.
            Object.DestroyImmediate(UIElementList.Elements);
            Assert.Null(UIElementList.Elements);          // none registered: loaded again later
            UIScene scene = EngineHost.Prefab("Scene").AddComponent<UIScene>();
            UIElement plain = EngineHost.Prefab("Plain").AddComponent<UIElement>();
            UIElementList list = ScriptableObject.CreateInstance<UIElementList>();
            // The private mElements field is filled by reflection with a scene and a plain
            // element.
            typeof(UIElementList).GetField("mElements", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(list, new List<UIElement> { scene, plain });
            EngineHost.RegisterResource("UIElementList", list);
            // Matching is by exact type, so asking for UIElement returns the plain element and not
            // the scene.
            Assert.Same(plain, UIElementList.FindElement<UIElement>());
            Assert.Null(UIElementList.FindElement<UIModalDialog>());
            // CreateElement returns a new copy rather than the prefab itself.
            UIScene copy = UIElementList.CreateElement<UIScene>();
            Assert.NotSame(scene, copy);
            Assert.Null(UIElementList.CreateElement<UIModalDialog>());
        }
    }
}
