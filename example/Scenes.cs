/*
 * Builds in code the three scenes the scripts load by name, plus the objects kept across them, and
 * acts as the player's hands. Register puts a SoundList of silent clips into the Resources, ties
 * each scene name to its builder and builds the kept GameSettings and AudioManager. BuildGame
 * wires FillGameManager to its grid, tilemaps, pickers, texts and dialogs. It stores the buttons
 * and panels in static fields that Program presses and reads, and each new game scene build
 * replaces them. Cell, Press, Drag, Release and Place send pointer events to the scripts' own
 * handlers, while Run and RunUntil step the engine at 60 frames a second.
 */
using System.Collections.Generic;
using CyveTix.Audio;
using CyveTix.Game.Asset;
using CyveTix.Game.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.Tilemaps;
using UnityEngine.UI;

/// <summary>
/// Unity's part: the scenes the scripts load by name, built as the scene files would hold them,
/// the objects kept across scenes and the Resources. Also the player's hands (buttons, drags).
/// </summary>
public static class GameScenes
{
    /// <summary>The names the scripts play; each gets a blank clip in the SoundList.</summary>
    public static readonly string[] Sounds =
    {
        "button", "createpawns", "dialog", "result", "resultItem", "tick", "times_up", "no_moves", "place"
    };

    /// <summary>
    /// Clip lengths in seconds. Every dialog shows and hides in DialogClip, so a closing dialog
    /// fires its Hide event after 0.25 s, 15 frames. The notify panel takes 0.5 s each way, and a
    /// point popup plays 1 s before its DeletePoint event.
    /// </summary>
    public const float DialogClip = 0.25f;
    public const float NotifyClip = 0.5f;
    public const float PointClip = 1f;

    // The game scene's buttons, as the player presses them.
    public static Button HelpButton, InfoButton, PauseButton, ResumeButton, QuitButton;
    /// <summary>
    /// RotateButtons[i] rotates pickers[i], so Program's picker number works for both.
    /// </summary>
    public static Button[] RotateButtons;
    public static HelpPanel Help;
    public static ResultPanel Result;

    /// <summary>
    /// Registers the scenes and the Resources and makes the kept objects (GameSettings and
    /// AudioManager). Call once, after EngineHost.Reset in tests.
    /// </summary>
    public static void Register()
    {
        // Each sound is a one-channel clip of 4410 samples at 44100 Hz, a tenth of a second long.
        SoundList list = ScriptableObject.CreateInstance<SoundList>();
        foreach (string name in Sounds)
            list.sounds.Add(new SoundList.SoundEntry { name = name, audioClip = AudioClip.Create(name, 4410, 1, 44100, false) });
        EngineHost.RegisterResource("SoundList", list);

        // Each scene name is tied to the method that makes that scene's objects. Program loads
        // menuScene first.
        EngineHost.RegisterScene("menuScene", BuildMenu);
        EngineHost.RegisterScene("gameScene", BuildGame);
        EngineHost.RegisterScene("submitScene", BuildSubmit);

        // GameSettings and AudioManager are made here and by no scene builder.
        EngineHost.Build(BuildKept);
    }

    static void BuildKept()
    {
        new GameObject("GameSettings").AddComponent<GameSettings>();

        // The MixerSound prefab object carries an AudioSource and, further down, the
        // AudioMixerSound that AudioManager uses as its mixerSound.
        GameObject sound = EngineHost.Prefab("MixerSound");
        sound.AddComponent<AudioSource>();

        GameObject audio = new GameObject("AudioManager");
        AudioSource music = audio.AddComponent<AudioSource>();
        // The music clip is 60 s long: 44100 · 60 samples at 44100 Hz.
        music.clip = AudioClip.Create("music", 44100 * 60, 1, 44100, false);
        AudioManager manager = audio.AddComponent<AudioManager>();
        manager.audioMixer = new AudioMixer();
        manager.musicSource = music;
        manager.mixerSound = sound.AddComponent<AudioMixerSound>();
    }

    /// <summary>
    /// The MainCamera tag is what Camera.main finds, and Picker.OnDrag, Drag and Release all go
    /// through Camera.main. An orthographic size of 8 shows 16 world units top to bottom, and z =
    /// -10 keeps the camera in front of the objects at z = 0.
    /// </summary>
    static Camera MakeCamera()
    {
        GameObject go = new GameObject("Main Camera");
        go.tag = "MainCamera";
        go.transform.position = new Vector3(0, 0, -10);
        Camera camera = go.AddComponent<Camera>();
        camera.orthographicSize = 8;
        go.AddComponent<CameraShader>().mat = new Material(Shader.Find("Hidden/CameraFade"));
        return camera;
    }

    static void BuildMenu()
    {
        // The menu scene holds only a camera and the ConnectMenu with its background image.
        MakeCamera();
        ConnectMenu menu = UI("ConnectMenu", null).gameObject.AddComponent<ConnectMenu>();
        menu.backgroundImage = menu.gameObject.AddComponent<Image>();
    }

    static void BuildSubmit()
    {
        new GameObject("SubmitMenu").AddComponent<SubmitMenu>();
    }

    static void BuildGame()
    {
        Camera camera = MakeCamera();
        new GameObject("EventSystem").AddComponent<EventSystem>();

        RectTransform canvasRect = UI("Canvas", null);
        // The canvas uses a reference of 1080×1920. A matchWidthOrHeight of 1 scales by height
        // alone.
        canvasRect.sizeDelta = new Vector2(1080, 1920);
        Canvas canvas = canvasRect.gameObject.AddComponent<Canvas>();
        canvas.worldCamera = camera;
        CanvasScaler scaler = canvasRect.gameObject.AddComponent<CanvasScaler>();
        scaler.referenceResolution = new Vector2(1080, 1920);
        scaler.matchWidthOrHeight = 1;

        // The board's area on the canvas: the fitter makes the camera show the board across it.
        RectTransform boardArea = UI("BoardArea", canvasRect);
        // A 540×540 square on the canvas. The fitter matches the camera to its width and is listed
        // in the UISceneManager.
        boardArea.sizeDelta = new Vector2(540, 540);
        UICameraOrthoFitter fitter = boardArea.gameObject.AddComponent<UICameraOrthoFitter>();
        fitter.rectTransform = boardArea;
        fitter.canvas = canvas;
        fitter.match = UICameraOrthoFitter.Match.Width;
        new GameObject("UISceneManager").AddComponent<UISceneManager>().uiElements.Add(fitter);

        ColorPalette palette = ScriptableObject.CreateInstance<ColorPalette>();
        palette.colors = new[] { Color.red, Color.green, Color.blue, Color.yellow, Color.magenta };

        GameObject grid = new GameObject("Grid");
        grid.AddComponent<Grid>();
        // Tilemap 0 is the background and tilemap i holds colour i − 1, the +1 offset used by
        // Picker.SetTile and Program.CellChar. There is one tilemap per palette colour, plus one.
        Tilemap[] tilemaps = new Tilemap[palette.Count + 1];
        for (int i = 0; i < tilemaps.Length; i++)
            tilemaps[i] = Child(i == 0 ? "Background" : "Colour" + (i - 1), grid.transform).AddComponent<Tilemap>();

        GameObject game = new GameObject("FillGameManager");
        FillGameManager manager = game.AddComponent<FillGameManager>();
        manager.grid = grid.GetComponent<Grid>();
        manager.tilemaps = tilemaps;
        manager.ruleTile = ScriptableObject.CreateInstance<RuleTile>();
        manager.baseTile = ScriptableObject.CreateInstance<Tile>();
        manager.palette = palette;
        manager.cameraFitter = fitter;

        // Pawn i of a piece sits at cells[i] from the anchor: a 2x2 square turned by quarters.
        Vector2Int[] square = { new Vector2Int(0, 0), new Vector2Int(1, 0), new Vector2Int(0, 1), new Vector2Int(1, 1) };
        // Each pass stores a copy of square and then turns it a quarter with (x, y) → (y, 1 − x).
        // Turn 0 is (0,0),(1,0),(0,1),(1,1) and turn 1 is (0,1),(0,0),(1,1),(1,0). Every offset
        // stays in 0..1, and the fourth turn returns to the start. Without Clone, all four entries
        // would share one array.
        manager.cellOptions = new PawnCells[4];
        for (int r = 0; r < 4; r++)
        {
            manager.cellOptions[r] = new PawnCells { cells = (Vector2Int[])square.Clone() };
            for (int i = 0; i < 4; i++)
                square[i] = new Vector2Int(square[i].y, 1 - square[i].x);
        }

        manager.pickerSlots = new PickerSlot[3];
        manager.pickers = new Picker[3];
        manager.rotateButtons = UI("RotateButtons", canvasRect).gameObject;
        RotateButtons = new Button[3];
        for (int i = 0; i < 3; i++)
        {
            // Slots sit at x = −3, 0 and 3, with y = −8. Each picker starts at its slot's
            // position, which Picker.Start passes to FindClosestPickerSlot.
            Vector3 at = new Vector3(-3 + 3 * i, -8, 0);
            GameObject slot = new GameObject("PickerSlot" + i);
            slot.transform.position = at;
            manager.pickerSlots[i] = slot.AddComponent<PickerSlot>();

            GameObject picker = new GameObject("Picker" + i);
            picker.transform.position = at;
            Picker p = picker.AddComponent<Picker>();
            // Four pawns per picker, one for each offset in a PawnCells. Pawn j uses cells[j].
            p.pawns = new Pawn[4];
            for (int j = 0; j < 4; j++)
            {
                GameObject pawn = Child("Pawn" + j, picker.transform);
                p.pawns[j] = pawn.AddComponent<Pawn>();
                p.pawns[j].spriteRenderer = pawn.AddComponent<SpriteRenderer>();
            }
            manager.pickers[i] = p;
            RotateButtons[i] = MakeButton("Rotate" + i, manager.rotateButtons.transform, p.Rotate);
        }

        manager.imageLTime = UI("TimeAlert", canvasRect).gameObject.AddComponent<Image>();
        manager.textLTime = TextList("Time", canvasRect);
        manager.textLScore = TextList("Score", canvasRect);

        GameObject effect = EngineHost.Prefab("FillEffect");
        effect.AddComponent<ParticleSystem>();
        manager.fillEffect = new[] { effect };

        RectTransform notifyRect = UI("Notify", canvasRect);
        // Clips takes (state, length, end event) triples. Here it shows ShowNotify and HideNotify,
        // each 0.5 s long with no end event.
        Clips(notifyRect.gameObject, "ShowNotify", NotifyClip, null, "HideNotify", NotifyClip, null);
        GameNotify notify = notifyRect.gameObject.AddComponent<GameNotify>();
        notify.textNotify = Text("Text", notifyRect);
        notify.moreText = UI("More", notifyRect).gameObject;
        notify.textNotifyMore = notify.moreText.AddComponent<TextMeshProUGUI>();
        manager.notifyPanel = notify;

        manager.pointArea = UI("PointArea", canvasRect);
        // The ShowPoint under the PointPrefab object becomes the manager's pointPrefab. Its
        // default state is ShowPoint, which ends in the DeletePoint event after 1 s.
        RectTransform point = UI("Point", EngineHost.Prefab("PointPrefab").transform);
        Clips(point.gameObject, "ShowPoint", PointClip, "DeletePoint").SetDefaultState("ShowPoint");
        manager.pointPrefab = point.gameObject.AddComponent<ShowPoint>();
        manager.pointPrefab.pointText = Text("Text", point);

        manager.ClockAnimator = Clips(UI("Clock", canvasRect).gameObject, "Clock", 1f, null);

        PauseButton = MakeButton("Pause", canvasRect, manager.PauseGame);

        RectTransform dialogs = UI("Dialogs", canvasRect);
        UISimpleDialogGroup group = dialogs.gameObject.AddComponent<UISimpleDialogGroup>();

        // The how-to-play pager: three pages, the page mark among its slots, NEXT / CLOSE.
        HelpPanel help = Dialog<HelpPanel>("Help", dialogs, group, "help");
        // Three pages go into the content, and the marks hold the PageMark plus Slot1 and Slot2.
        // Each page change calls PageChange, and HelpButton runs Next.
        help.horizontal = help.gameObject.AddComponent<UnityEngine.UI.Extensions.HorizontalScrollSnap>();
        help.horizontal.content = UI("Pages", help.transform);
        RectTransform marks = UI("PageMarks", help.transform);
        help.pageMark = UI("PageMark", marks);
        for (int i = 0; i < 3; i++)
        {
            UI("Page" + i, help.horizontal.content);
            if (i > 0)
                UI("Slot" + i, marks);
        }
        help.buttonText = Text("ButtonText", help.transform);
        HelpButton = MakeButton("Next", help.transform, help.Next);
        help.horizontal.OnSelectionPageChangedEvent.AddPersistentListener(page => help.PageChange());
        Help = help;

        InfoPanel info = Dialog<InfoPanel>("Info", dialogs, group, "info");
        info.sizeText = Text("Size", info.transform);
        info.countText = Text("Count", info.transform);
        info.timeText = Text("Time", info.transform);
        info.rotateText = Text("Rotate", info.transform);
        // Play runs InfoPanel.Close, which plays the hide clip; the dialog ends through that
        // clip's Hide event.
        InfoButton = MakeButton("Play", info.transform, info.Close);

        PausePanel pause = Dialog<PausePanel>("Pause", dialogs, group, "pause");
        ResumeButton = MakeButton("Resume", pause.transform, pause.Resume);
        QuitButton = MakeButton("Quit", pause.transform, pause.Quit);

        ResultPanel result = Dialog<ResultPanel>("Result", dialogs, group, "result");
        // Colour rows and the total come from prefabs under Rows and Total. ReadResult treats a
        // child under Total as the sign that the total is shown.
        result.colorResultPrefab = ResultRow("ColorResult");
        result.resultTransform = UI("Rows", result.transform);
        result.finalResultPrefab = ResultRow("FinalResult");
        result.finalResultTransform = UI("Total", result.transform);
        result.TimeTransform = UI("TimeMarker", result.transform);
        result.timeText = Text("Bonus", result.TimeTransform);
        result.recordText = Text("Record", result.transform);
        result.showRecord = UI("RecordBadge", result.transform).gameObject.AddComponent<Image>();
        result.recordHeadText = Text("Head", result.showRecord.transform);
        result.imageProgress = UI("Progress", result.transform).gameObject.AddComponent<Image>();
        Result = result;
    }

    /// <summary>
    /// A dialog with its show clip and the hide clip that ends in Hide, listed under its key.
    /// </summary>
    static T Dialog<T>(string name, Transform parent, UISimpleDialogGroup group, string key) where T : UISimpleDialog
    {
        // Every dialog gets the ShowPausePanel and HidePausePanel states that InfoPanel and
        // PausePanel play. Its key is the name IsActiveDialog looks it up by.
        GameObject go = UI(name, parent).gameObject;
        Clips(go, "ShowPausePanel", DialogClip, null, "HidePausePanel", DialogClip, "Hide");
        T dialog = go.AddComponent<T>();
        group.items.Add(new UISimpleDialogGroup.UIDialogItem { key = key, dialog = dialog });
        return dialog;
    }

    static ColorResult ResultRow(string name)
    {
        // Each row is built under its own prefab object, named with "Prefab" added to the row's
        // name.
        RectTransform row = UI(name, EngineHost.Prefab(name + "Prefab").transform);
        ColorResult r = row.gameObject.AddComponent<ColorResult>();
        r.image = UI("Swatch", row).gameObject.AddComponent<Image>();
        r.textLScore = TextList("Value", row);
        return r;
    }

    /// <summary>Clips given as (state, length, end event) triples.</summary>
    static Animator Clips(GameObject go, params object[] clips)
    {
        // clips needs a multiple of three entries, each length a boxed float: 1f works, but the
        // int 1 would fail the (float) unboxing cast. A null end event means the clip ends without
        // one.
        Animator animator = go.AddComponent<Animator>();
        for (int i = 0; i < clips.Length; i += 3)
            animator.SetClip((string)clips[i], (float)clips[i + 1], (string)clips[i + 2]);
        return animator;
    }

    static GameObject Child(string name, Transform parent)
    {
        GameObject go = new GameObject(name);
        // Passing false to SetParent keeps the child's local position at zero under its parent.
        go.transform.SetParent(parent, false);
        return go;
    }

    static RectTransform UI(string name, Transform parent)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        // A null parent leaves the object at the scene's root, as for the canvas and the menu.
        if (parent != null)
            go.transform.SetParent(parent, false);
        return (RectTransform)go.transform;
    }

    static TextMeshProUGUI Text(string name, Transform parent)
    {
        return UI(name, parent).gameObject.AddComponent<TextMeshProUGUI>();
    }

    static UITextList TextList(string name, Transform parent)
    {
        RectTransform rt = UI(name, parent);
        UITextList list = rt.gameObject.AddComponent<UITextList>();
        // One text mesh per list, which is what Program reads through GetText(0).
        list.textMeshes = new[] { Text("Text", rt) };
        return list;
    }

    static Button MakeButton(string name, Transform parent, UnityAction call)
    {
        Button button = UI(name, parent).gameObject.AddComponent<Button>();
        button.onClick.AddPersistentListener(call);
        return button;
    }

    // --- the player's hands ---

    /// <summary>Board cell (x, y), counted from the lower left corner from 0.</summary>
    public static Vector2Int Cell(int x, int y)
    {
        // No range check: x = Size lands one cell past the right edge, and Picker.CanPlace rejects
        // it there.
        BoundsInt bounds = FillGameManager.Instance.GetBounds();
        return new Vector2Int(bounds.xMin + x, bounds.yMin + y);
    }

    public static void Press(Button button)
    {
        // Sends a click straight to the button, with no screen position or hit test.
        button.OnPointerClick(new PointerEventData(EventSystem.current));
    }

    /// <summary>Pointer down on the picker, then dragged to the middle of the cell.</summary>
    public static void Drag(Picker picker, Vector2Int cell)
    {
        // Pointer down at the picker's own screen spot, then a drag to the cell's centre, the cell
        // origin plus 0.5. OnPointerDown selects the picker only in the Play state and with tiles
        // left; otherwise the drag is ignored.
        Camera camera = Camera.main;
        PointerEventData data = new PointerEventData(EventSystem.current);
        data.position = camera.WorldToScreenPoint(picker.transform.position);
        picker.OnPointerDown(data);
        data.position = camera.WorldToScreenPoint(FillGameManager.Instance.CellToWorldPosition(cell) + new Vector2(0.5f, 0.5f));
        picker.OnDrag(data);
    }

    public static void Release(Picker picker)
    {
        PointerEventData data = new PointerEventData(EventSystem.current);
        // OnPointerUp does not read this position. It takes its anchor from the picker's
        // WorldPosition, set by the drag.
        data.position = Camera.main.WorldToScreenPoint(picker.transform.position);
        picker.OnPointerUp(data);
    }

    public static void Place(Picker picker, Vector2Int cell)
    {
        Drag(picker, cell);
        Release(picker);
    }

    /// <summary>Runs frames at 60 a second for the given time.</summary>
    public static void Run(float seconds)
    {
        // Rounded to whole frames: Run(1) is 60 frames and Run(0.01) is 1.
        int frames = Mathf.RoundToInt(seconds * 60);
        for (int i = 0; i < frames; i++)
            EngineHost.Frame(1f / 60);
    }

    /// <summary>Runs frames until the condition holds or the time runs out; false then.</summary>
    public static bool RunUntil(System.Func<bool> done, float seconds)
    {
        // The condition is checked before each frame, for up to seconds · 60 frames (1800 for 30
        // s), and once more after the last one. A condition first met in the final frame still
        // returns true.
        for (int i = 0; i < seconds * 60; i++)
        {
            if (done())
                return true;
            EngineHost.Frame(1f / 60);
        }
        return done();
    }
}
