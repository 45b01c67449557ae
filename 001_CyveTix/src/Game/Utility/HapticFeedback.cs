/*
 * Drives the Android vibrator through Unity's Java bridge from a lazily created singleton, gated
 * by a user setting and a feedback level both stored in PlayerPrefs. The private constructor looks
 * up the vibrator and VibrationEffect and sets the static support flag, so UseHapticFeedback reads
 * false until Instance has been touched. The vibrate overloads map light, medium and heavy to
 * fixed durations and amplitudes. They use VibrationEffect.createOneShot when the device controls
 * amplitude and a plain timed vibration otherwise. A list of HapticOption entries lets a settings
 * menu cycle through levels.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace CyveTix.Game.Utility
{
    /// <summary>
    /// Display name paired with the level it selects; a list of these backs the option cycling
    /// below.
    /// </summary>
    public class HapticOption
    {
        public string name;
        public HapticFeedbackLevel value;
    }

    public class HapticFeedback
    {
        /// <summary>
        /// Names of static VibrationEffect factory methods, invoked by name in
        /// CreateVibrationEffect.
        /// </summary>
        public const string OneShot = "createOneShot";
        public const string WaveForm = "createWaveform";

        /// <summary>
        /// Durations in milliseconds for light, medium and heavy feedback.
        /// </summary>
        public const int TimeLight = 40;
        public const int TimeMedium = 60;
        public const int TimeHeavy = 80;

        public AndroidJavaClass unityPlayer;
        public AndroidJavaObject currentActivity;
        public AndroidJavaObject vibrator;
        public AndroidJavaObject vibrationEffect;
        public AndroidJavaObject androidVersion;
        public int apiLevel;
        /// <summary>
        /// Read from VibrationEffect.DEFAULT_AMPLITUDE; stays 0 when that class cannot be loaded.
        /// </summary>
        public int defaultAmplitude = 0;

        /// <summary>
        /// Cached at construction, so CreateOneShot avoids a Java call per vibration.
        /// </summary>
        private bool hasAmplitude = false;              

        public static HapticFeedback Instance
        {
            get {
                if (instance == null) {
                    instance = new HapticFeedback();
                }
                return instance;
            }
        }

        public static bool UseHapticFeedback
        {
            get
            { 
                // The stored setting defaults to enabled but is also ANDed with device support.
                return PlayerPrefs.GetInt("haptic", 1) == 1 && isSupported;
            }
            set 
            {
                PlayerPrefs.SetInt("haptic", value ? 1 : 0);
                // FeedbackEnabled, which every vibrate call checks, is refreshed only here and in
                // the constructor.
                FeedbackEnabled = value && isSupported;
            }
        }

        public static HapticFeedbackLevel HapticLevel
        {
            get {
                // Defaults to All when nothing is stored.
                return (HapticFeedbackLevel)PlayerPrefs.GetInt("hapticLevel", (int)HapticFeedbackLevel.All);
            }
            set {
                PlayerPrefs.SetInt("hapticLevel", (int)value);
                // The cached copy is what vibrate(type, level) tests against.
                hapticLevel = value;
            }
        }

        public static bool FeedbackEnabled { get; private set; }
        public bool IsSupported { get { return isSupported; } private set { isSupported = value; } }

        private static HapticFeedbackLevel hapticLevel = HapticFeedbackLevel.None;
        
        private static bool isSupported = false;
        private static int hapticOption = 0;
        /// <summary>
        /// Until InitOptions runs, the only option is OFF.
        /// </summary>
        private static List<HapticOption> hapticOptions = new List<HapticOption>()
        {
            new HapticOption() { name = "OFF", value = HapticFeedbackLevel.None }
        };

        public static int HapticOptionIndex { get { return hapticOption; } }

        private static HapticFeedback instance = null;

        private static int FindHapticOption(HapticFeedbackLevel level)
        {
            for(int i = 0; i < hapticOptions.Count; i ++)
            {
                if(level == hapticOptions[i].value)
                {
                    return i;
                }
            }
            // A level not found in the list falls back to the first option.
            return 0;
        }
        
        private HapticFeedback()
        {
            // Separate try blocks let the vibrator be found even when VibrationEffect, which
            // arrived in API 26, is missing on older devices.
            try {
                unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
                
                androidVersion = new AndroidJavaClass("android.os.Build$VERSION");
                apiLevel = androidVersion.GetStatic<int>("SDK_INT");

                vibrator = currentActivity.Call<AndroidJavaObject>("getSystemService", "vibrator");
            } catch (Exception e) {
                UnityEngine.Debug.Log("HapticFeedback() - Vibrator failed for reason: " + e.Message);
            }

            try {
                vibrationEffect = new AndroidJavaClass("android.os.VibrationEffect");
                defaultAmplitude = vibrationEffect.GetStatic<int>("DEFAULT_AMPLITUDE");
            }
            catch(Exception e) {
                UnityEngine.Debug.Log("HapticFeedback() - VibrationEffect failed for reason: " + e.Message);
            }
            
            // Support must be set before reading UseHapticFeedback, because its getter depends on
            // it.
            isSupported = vibrator != null;
            FeedbackEnabled = UseHapticFeedback;
            
            hapticLevel = HapticLevel;
            hasAmplitude = HasAmplitudeControl;
        }

        public static void InitOptions(HapticOption[] options)
        {
            hapticOptions = new List<HapticOption>(options);
            hapticOption = FindHapticOption(HapticLevel);
            // The cached level follows the matched option. A stored level missing from the new
            // list therefore behaves as option 0 until the player picks another.
            hapticLevel = hapticOptions[hapticOption].value;
        }

        public static void SetOption(int index)
        {
            // Out-of-range indexes are ignored.
            if(index >= 0 && index < hapticOptions.Count)
            {
                hapticOption = index;
                HapticLevel = hapticOptions[hapticOption].value;
            }
        }

        public static HapticOption CurrOption
        {
            get
            {
                return hapticOptions[hapticOption];
            }
        }

        public static void NextOption()
        {
            // Wraps forward: with three options, index 2 goes to 0.
            hapticOption = (hapticOption + 1) % hapticOptions.Count;
            HapticLevel = hapticOptions[hapticOption].value;
        }

        public static void PrevOption()
        {
            // Wraps backward: index 0 goes to the last option.
            hapticOption--;
            if(hapticOption < 0)
            {
                hapticOption = hapticOptions.Count - 1;
            }
            HapticLevel = hapticOptions[hapticOption].value;
        }

        public bool HasVibrator { 
            get { return vibrator.Call<bool>("hasVibrator"); }
        }
        
        public bool HasAmplitudeControl {
            // The short-circuit skips the Java call below API 26.
            get { return apiLevel >= 26 && vibrator.Call<bool>("hasAmplitudeControl"); }
        }
        
        ///<summary>
        /// Trigger the haptic feedback engine. This only runs if feedback is enabled.
        ///</summary>
        public void vibrate() {
            if(FeedbackEnabled)
                vibrate((long)TimeMedium);
        }

        // https://developer.android.com/reference/android/os/VibrationEffect.html#VibrationEffect(long,%20int)
        private void CreateOneShot(long milliseconds) { CreateOneShot(milliseconds, defaultAmplitude); } 
        private void CreateOneShot(long milliseconds, int amplitude) {
            if(FeedbackEnabled) {
                // Amplitude control is supported starting with API 26
                if(apiLevel >= 26 && hasAmplitude)
                    CreateVibrationEffect(OneShot, milliseconds, amplitude);
                else
                    vibrate(milliseconds);
            }
        }

        public void vibrate(HapticFeedbackType type) {
            if(FeedbackEnabled) {
                switch(type)
                {
                    case HapticFeedbackType.LIGHT:
                        CreateOneShot(TimeLight);
                        break;
                    case HapticFeedbackType.MEDIUM:
                        // Medium and heavy pass explicit amplitudes of 25 and 50 from Android's 1
                        // to 255 range; light uses the device default.
                        CreateOneShot(TimeMedium, 25);
                        break;
                    case HapticFeedbackType.HEAVY:
                        CreateOneShot(TimeHeavy, 50);
                        break;
                }
            }
        }
        
        public void vibrate(HapticFeedbackType type, HapticFeedbackLevel level) {
            // The level is tested as bit flags, so feedback plays when it shares any bit with the
            // selected level.
            if((hapticLevel & level) != 0 && FeedbackEnabled) {
                switch(type)
                {
                    case HapticFeedbackType.LIGHT:
                        CreateOneShot(TimeLight);
                        break;
                    case HapticFeedbackType.MEDIUM:
                        CreateOneShot(TimeMedium, 25);
                        break;
                    case HapticFeedbackType.HEAVY:
                        CreateOneShot(TimeHeavy, 50);
                        break;                           
                }
            }     
        }

        public void vibrate(long milliseconds) {
            if(FeedbackEnabled)
                vibrator.Call("vibrate", milliseconds);
        }

        /// <summary>
        /// Android treats repeat -1 as play once; any other value is the index in the pattern to
        /// loop from.
        /// </summary>
        public void vibrate(long[] pattern, int repeat) {
            if(FeedbackEnabled)
                vibrator.Call("vibrate", pattern, repeat);
        }

        public void CreateVibrationEffect(string function, params object[] args) {
            if(FeedbackEnabled && HasAmplitudeControl) {
                // Calls the named static factory with args, for example createOneShot(60, 25),
                // then plays the resulting effect.
                AndroidJavaObject effect = vibrationEffect.CallStatic<AndroidJavaObject>(function, args);
                vibrator.Call("vibrate", effect);
            }
        }

        public void cancel() {
            // Cancels without checking FeedbackEnabled.
            vibrator.Call("cancel");
        }
    }
}
