/*
 * Shrinks the device safe area by extra margins stored in a ScriptableObject asset, which is
 * loaded from a Resources path and cached in a static field.
 */
using UnityEngine;

namespace CyveTix.Game.UI
{
    [System.Serializable]
    [CreateAssetMenu(fileName = "SafeAreaData", menuName = "CyveTix/Create Safe Area Data")]
    public class UISafeAreaData : ScriptableObject
    {
        private static UISafeAreaData instance;

        [SerializeField]
        private float LSize;
        [SerializeField]
        private float RSize;
        [SerializeField]
        private float TSize;
        [SerializeField]
        private float BSize;
        
        private static UISafeAreaData Instance
        {
            get
            {
                if (instance == null)
                {
                    // While no asset is found this returns null. GetSafeArea then returns
                    // Screen.safeArea unchanged, and the load is tried again on the next call.
                    instance = Resources.Load<UISafeAreaData>("SafeAreaData");
                }
                return instance;
            }
        }

        public static Rect GetSafeArea()
        {

            Rect safeArea = Screen.safeArea;
            if (Instance != null)
            {
                safeArea.y += Instance.BSize;
                // Example: a safe area at y 0 with height 1920, BSize 50 and TSize 30 becomes y 50
                // with height 1840.
                safeArea.height -= Instance.TSize + Instance.BSize;

                safeArea.x += Instance.LSize;
                safeArea.width -= Instance.LSize + Instance.RSize;
            }
            return safeArea;
        }
    }
}
