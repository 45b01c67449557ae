/*
 * Keeps one persistent capture object across scenes and uses it for two jobs. Pressing the
 * configured key saves PNG screenshots of the main camera, once or as a timed series, at every
 * enabled resolution of the configured aspect ratio closest to the camera's. TakeThumbnail renders
 * the main camera at half the screen size into a sprite and keeps its PNG bytes, which
 * SaveThumbnail later writes to a numbered file under the persistent data path. Both captures wait
 * for the end of the frame and render into a temporary RenderTexture.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CyveTix.Game.UI
{
    [System.Serializable]
    public class UISceneCamera : MonoBehaviour
    {

        public static UISceneCamera Instance { get; private set; }

        public KeyCode KeyCode = KeyCode.S;

        public int ShotDelay;
        public int ShotRepeatTime;
        public int ShotCount;
        /// <summary>
        /// Counts shots in the current series and is reset on each key press. nameCount is never
        /// reset and numbers the saved files.
        /// </summary>
        private int shotCount;
        private int nameCount;
        /// <summary>
        /// Set on a key press and cleared when a series ends, so presses during a series are
        /// ignored.
        /// </summary>
        private bool takingShots;

        public string Folder = "Assets/Screenshots";
        public string SaveName = "screenshot";
        public bool SaveNameCounter;
        public bool SaveNameDate;
        public bool SaveNameTime;
        public bool SaveNameResolution = true;

        [System.Serializable]
        public class Resolution
        {
            public bool Valid;
            public bool Enabled = true;
            public int Width = 640;
            public int Height = 480;
        }

        [System.Serializable]
        public class AspectRatio
        {
            [SerializeField]
            public string Aspect;

            /// <summary>
            /// Parses text like "16:9" into 1.777…. Empty, malformed or zero-sided text gives 0.
            /// </summary>
            public float GetAspectRatio()
            {
                string[] ratio = string.IsNullOrEmpty(Aspect) ? new string[]{"0", "0"} : Aspect.Split(':');
                if (ratio.Length == 2)
                {
                    int w = 0;
                    int h = 0;
                    if (int.TryParse(ratio[0], out w) && int.TryParse(ratio[1], out h))
                    {
                        if (w != 0 && h != 0)
                        {
                            return ((float)w / (float)h);
                        }
                    }
                }
                return 0;
            }

            [SerializeField]
            public List<Resolution> Resolutions = new List<Resolution>();
        }

        [SerializeField]
        public List<AspectRatio> ResolutionList = new List<AspectRatio>();

        public static bool IsValidAspectRatio(string aspect, int w, int h)
        {
            string[] ratio = string.IsNullOrEmpty(aspect) ? new string[]{"0", "0"} : aspect.Split(':');
            if (ratio.Length == 2)
            {
                int ratioW = 0;
                int ratioH = 0;
                if (int.TryParse(ratio[0], out ratioW) && int.TryParse(ratio[1], out ratioH))
                {
                    // Compares width and height per ratio unit, scaled by 1000 with integer
                    // division. At 16:9, 1920×1080 gives 120000 both ways and passes, while
                    // 1366×768 gives 85375 against 85333 and fails.
                    if (ratioW != 0 && ratioH != 0 &&
                        w != 0 && h != 0)
                    {
                        // We need to use whole numbers to avoid float rounding errors
                        return (((w * 1000) / ratioW) == ((h * 1000) / ratioH));
                    }
                }
            }
            return false;
        }

        public static int GetAspectRatioHeight(string aspect, int w)
        {
            string[] ratio = string.IsNullOrEmpty(aspect) ? new string[]{"0", "0"} : aspect.Split(':');
            if (ratio.Length == 2)
            {
                int ratioW = 0;
                int ratioH = 0;
                if (int.TryParse(ratio[0], out ratioW) && int.TryParse(ratio[1], out ratioH))
                {
                    // Example: width 1366 at 16:9 gives 1366000/16 = 85375, then ×9 = 768375, then
                    // /1000 = 768. An unparseable ratio or a zero width returns 0.
                    if (ratioW != 0 && ratioH != 0 && w != 0)
                    {
                        // We need to use whole numbers to avoid float rounding errors
                        return ((((w * 1000) / ratioW) * ratioH) / 1000);
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Picks the entry whose ratio is nearest the given aspect. On ties the earlier entry wins,
        /// entries that do not parse count as 0, and an empty list returns null.
        /// </summary>
        private AspectRatio FindBestAspectRatio(float aspect)
        {
            float minError = float.MaxValue;
            AspectRatio best = null;
            foreach (AspectRatio ratio in ResolutionList)
            {
                float error = Mathf.Abs(ratio.GetAspectRatio() - aspect);
                if (error < minError)
                {
                    best = ratio;
                    minError = error;
                }
            }
            return best;
        }

        private void Awake()
        {
            // The first instance survives scene loads, and any later one destroys its own object,
            // so the static calls reach the first.
            if (Instance == null)
            {
                Instance = this;
                DontDestroyOnLoad(gameObject);
            }
            else
            {
                Destroy(gameObject);
            }
        }

        //创建场景缩略图信息
        private byte[] bytes;
        /// <summary>
        /// Holds the latest thumbnail. Its sprite and texture are destroyed and replaced on each
        /// new capture, and the PNG bytes kept beside it are what SaveShot writes.
        /// </summary>
        public Sprite ThumbnailSprite;

        public static void TakeThumbnail()
        {
            if (Instance != null)
            {
                // Uses half the screen in each dimension, so a 1920×1080 screen gives a 960×540
                // thumbnail.
                Instance.TakeShot(Screen.width / 2, Screen.height / 2);
            }
        }

        public static void SaveThumbnail(int slot)
        {
            if (Instance != null)
            {
                Instance.SaveShot(slot);
            }
        }

        void TakeShot(int resX, int resY)
        {
            StartCoroutine(CreateThumbnailSprite(resX, resY));
        }

        private void TakeScreenshot()
        {
            CreateFolder();
            // In a series, each call saves one shot until ShotCount are taken. The next call, one
            // repeat interval later, cancels the repetition and clears takingShots, so with
            // ShotCount 3 the fourth call ends the series.
            if (ShotCount > 1)
            {
                if (shotCount < ShotCount)
                {
                    ++nameCount;
                    ++shotCount;
                    StartCoroutine(SaveScreenshot());
                }
                else
                {
                    takingShots = false;
                    CancelInvoke("TakeScreenshot");
                }
            }
            else
            {
                // A single shot clears the flag before saving, so the key works again at once.
                takingShots = false;
                ++nameCount;
                StartCoroutine(SaveScreenshot());
            }
        }

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode) && !takingShots)
            {
                takingShots = true;
                if (ShotCount > 1)
                {
                    shotCount = 0;
                    // ShotDelay and ShotRepeatTime are whole seconds passed to InvokeRepeating,
                    // which calls TakeScreenshot by name.
                    InvokeRepeating("TakeScreenshot", ShotDelay, ShotRepeatTime);
                }
                else
                {
                    Invoke("TakeScreenshot", ShotDelay);
                }
            }
        }

        public void CreateFolder()
        {
            if (!string.IsNullOrEmpty(Folder))
            {
                if (!System.IO.Directory.Exists(Folder))
                {
                    System.IO.Directory.CreateDirectory(Folder);
                }
            }
        }

        public string ScreenShotName(int width, int height)
        {
            string date = System.DateTime.Now.ToString("yyyy-MM-dd");
            string time = System.DateTime.Now.ToString("HH-mm-ss");
            // With no Folder set, files go under a screenshots folder inside Application.dataPath.
            string name = string.IsNullOrEmpty(Folder) ?
                System.IO.Path.Combine(Application.dataPath + "/screenshots", SaveName) :
                System.IO.Path.Combine(Folder, SaveName);
            if (SaveNameResolution)
            {
                name += "_" + width + "x" + height;
            }
            if (SaveNameCounter)
            {
                // Example: SaveName "screenshot" at 640×480 with counter 7 gives
                // screenshot_640x480_007.png. The date and time parts follow in that order when
                // enabled.
                name += "_" + nameCount.ToString("000");
            }
            if (SaveNameDate)
            {
                name += "_" + date;
            }
            if (SaveNameTime)
            {
                name += "_" + time;
            }
            name += ".png";

            // Backslashes become forward slashes so the path uses one separator throughout.
            name = name.Replace("\\", "/");

            return name;
        }

        public static string SnapShotName(int slot)
        {
            return Application.persistentDataPath + "/snapshot_" + slot + ".png";
        }

        public void SaveShot(int slot)
        {
            // Writes nothing until a thumbnail has been taken. Each call writes the latest
            // thumbnail and overwrites that slot's file.
            if (bytes != null && bytes.Length > 0)
            {
                //保存PNG文件
                System.IO.File.WriteAllBytes(SnapShotName(slot), bytes);
            }
        }

        public Texture2D TakeScreenshot(int w, int h)
        {
            // Renders Camera.main off-screen at exactly w×h with a 24-bit depth buffer, so the
            // output size does not depend on the screen. The returned texture belongs to the
            // caller, which must Destroy it.
            RenderTexture rt = new RenderTexture(w, h, 24);
            Texture2D screenShot = new Texture2D(w, h, TextureFormat.RGB24, false);
            Camera camera = Camera.main;

            camera.targetTexture = rt;
            camera.Render();

            RenderTexture.active = rt;
            screenShot.ReadPixels(new Rect(0, 0, camera.targetTexture.width, camera.targetTexture.height), 0, 0);
            screenShot.Apply();

            // Clearing the active texture and the camera target returns the camera to drawing on
            // screen before the temporary texture is destroyed.
            RenderTexture.active = null;
            camera.targetTexture = null;
            Destroy(rt);

            return screenShot;
        }

        private IEnumerator SaveScreenshot()
        {
            Debug.Log("Screenshot");
            // The shots wait for the frame to be fully rendered.
            yield return new WaitForEndOfFrame();
            // ResolutionList must hold an entry for a ratio to be found here.
            AspectRatio ratio = FindBestAspectRatio(Camera.main.aspect);
            // One file is written per enabled resolution, each rendered at that width and height.
            for (int r = 0; r < ratio.Resolutions.Count; r++)
            {
                if (ratio.Resolutions[r].Enabled)
                {
                    int width = ratio.Resolutions[r].Width;
                    int height = ratio.Resolutions[r].Height;

                    Texture2D screenShot = TakeScreenshot(width, height);
                    if (screenShot != null)
                    {
                        //Texture2D 转换为PNG
                        byte[] bytes = screenShot.EncodeToPNG();
                        //保存PNG文件
                        System.IO.File.WriteAllBytes(ScreenShotName(width, height), bytes);
                        //删除 内存中Texture2D文件
                        Destroy(screenShot);
                        screenShot = null;
                    }
                }
            }
        }

        /// <summary>
        /// Renders the same way as TakeScreenshot, but keeps the texture as the sprite's backing
        /// texture instead of destroying it.
        /// </summary>
        IEnumerator CreateThumbnailSprite(int resX, int resY)
        {
            yield return new WaitForEndOfFrame();

            RenderTexture rt = new RenderTexture(resX, resY, 24);
            Texture2D thumbnail = new Texture2D(resX, resY, TextureFormat.RGB24, false);
            Camera sceneCamera = Camera.main;

            //将摄像机正在工作的纹理指定为rt
            sceneCamera.targetTexture = rt;

            //手动渲染相机
            sceneCamera.Render();

            //ReadPixels会从处于激活状态的RenderTexture中读取像素，根据其位置和大小信息才能确定哪部分的像素应该被读取
            //由于此时的RenderTextrue并没有被显示到屏幕上，所以这个过程用户是看不大的
            RenderTexture.active = rt;
            thumbnail.ReadPixels(new Rect(0, 0, sceneCamera.targetTexture.width, sceneCamera.targetTexture.height), 0, 0);
            thumbnail.Apply();


            //释放占用的内存
            RenderTexture.active = null;
            sceneCamera.targetTexture = null;
            Destroy(rt);

            bytes = thumbnail.EncodeToPNG();
            // The previous sprite and its texture are freed first, so repeated thumbnails do not
            // pile up textures.
            if (ThumbnailSprite != null)
            {
                Destroy(ThumbnailSprite.texture);
                Destroy(ThumbnailSprite);
            }
            // The sprite covers the whole texture with a centred pivot and one pixel per unit.
            ThumbnailSprite = Sprite.Create(thumbnail, new Rect(0.0f, 0.0f, thumbnail.width, thumbnail.height), new Vector2(0.5f, 0.5f), 1.0f);
        }
    }
}
