/*
 * These tests drive the CyveTix audio classes through the host engine. Each test builds its
 * objects inside EngineHost.Build, advances time with frames of 0.125 s, and checks which pooled
 * or cloned sources are sounding, the mixer and listener levels, and what PlayerPrefs holds. The
 * constructor clears the shared static state before every test: the engine, the PlayerPrefs
 * folder, the cached SoundList and SoundPlayer's mute flag. Clip lengths are exact multiples of a
 * frame, so an expected state change can be tied to a frame count.
 */
using System;
using System.IO;
using System.Linq;
using CyveTix.Audio;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;
using Object = UnityEngine.Object;

// The audio jobs of 003_CyveTix: mixer volumes, AudioManager's pool of sources, SoundPlayer's
// one-shot clones, the music and sound settings, and SoundList lookups. Frames are 1/8 s.
namespace AudioTests
{
    /// <summary>
    /// xUnit never runs classes of one collection in parallel. These tests share static engine
    /// state (singletons, PlayerPrefs, AudioListener) with the other "Engine" classes.
    /// </summary>
    [Collection("Engine")]
    public class AudioTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own folder, which
        /// Dispose deletes.
        /// </summary>
        readonly string dir = Host.TempDir();

        public AudioTests()
        {
            EngineHost.Reset();
            Application.persistentDataPath = dir;                 // fresh PlayerPrefs
            Object.DestroyImmediate(SoundList.Instance);          // forget the cached list
            // A test below sets the static mute to true, and it would carry over into later tests
            // without this reset.
            SoundPlayer.MuteSound(false);
        }

        public void Dispose() { if (Directory.Exists(dir)) Directory.Delete(dir, true); }

        /// <summary>
        /// One channel at 1000 samples a second, so the clip lasts exactly `seconds`. For example
        /// 0.25 gives 250 samples and 0.25 s, which is two frames. The cast truncates any fraction
        /// of a sample.
        /// </summary>
        static AudioClip Clip(string name, float seconds) { return AudioClip.Create(name, (int)(seconds * 1000), 1, 1000, false); }

        /// <summary>
        /// The lambda fills in m, which is read only after Build returns. The tests expect the pool
        /// to show up as SoundBufferSize AudioMixerSound children of the manager (see Sources).
        /// When a manager already exists, the returned reference compares equal to null because
        /// that object is destroyed.
        /// </summary>
        static AudioManager Manager(int pool)
        {
            AudioManager m = null;
            EngineHost.Build(() =>
            {
                GameObject sound = EngineHost.Prefab("MixerSound");
                sound.AddComponent<AudioMixerSound>();
                m = new GameObject("Audio").AddComponent<AudioManager>();
                m.mixerSound = sound.GetComponent<AudioMixerSound>();
                m.audioMixer = new AudioMixer();
                m.musicSource = m.GetComponent<AudioSource>();
                m.SoundBufferSize = pool;
            });
            return m;
        }

        /// <summary>
        /// The second argument includes inactive children, so idle pooled sources are counted too.
        /// </summary>
        static AudioMixerSound[] Sources(AudioManager m) { return m.GetComponentsInChildren<AudioMixerSound>(true); }

        static int Playing(AudioManager m) { return Sources(m).Count(s => s.IsPlaying); }

        /// <summary>
        /// Each clip name gets its index appended. Duplicate names such as the two "click" entries
        /// therefore still get distinct clips, and identity checks can tell which entry won.
        /// Registering the list as the "SoundList" resource is how SoundList.Instance finds it.
        /// </summary>
        static SoundList Sounds(params string[] names)
        {
            SoundList list = ScriptableObject.CreateInstance<SoundList>();
            for (int i = 0; i < names.Length; i++)
                list.sounds.Add(new SoundList.SoundEntry { name = names[i], audioClip = Clip(names[i] + i, 0.25f) });
            EngineHost.RegisterResource("SoundList", list);
            return list;
        }

        static bool Sounding(Component c) { return c.GetComponent<AudioSource>().isPlaying; }

        static SoundPlayer[] Players() { return Object.FindObjectsOfType<SoundPlayer>(); }

        /// <summary>
        /// 20·log10(0.5) ≈ −6.0206 dB, and reading back gives 10^(dB/20) = 0.5. A volume of 0 is
        /// stored in the mixer as −60 dB and reads back as 0.001, while PlayerPrefs still keeps the
        /// 0 that was passed in.
        /// </summary>
        [Theory]
        [InlineData(0.5f, -6.0206f, 0.5f)]
        [InlineData(0f, -60f, 0.001f)]   // clamped to keep Log10 finite
        public void SoundVolumeIsSavedAndSetInDecibels(float volume, float db, float readBack)
        {
            AudioManager m = Manager(1);
            AudioManager.SetSoundVolume(volume);
            Assert.True(m.audioMixer.GetFloat("SoundVol", out float set));
            Assert.Equal(db, set, 3);
            Assert.Equal(readBack, AudioManager.GetSoundVolume(), 4);
            Assert.Equal(volume, PlayerPrefs.GetFloat("SoundVolume"));
        }

        [Fact]
        public void StartAppliesSavedVolumesAndOnlyTheFirstManagerServes()
        {
            AudioManager.SetMusicVolume(0.1f);           // no manager yet: only saved
            Assert.Equal(0f, AudioManager.GetMusicVolume());
            // The second manager finds the first as Instance and is destroyed, which is why it
            // compares equal to null.
            AudioManager first = Manager(1), second = Manager(1);
            Assert.Same(first, AudioManager.Instance);
            Assert.True(second == null);
            Assert.Equal(0f, AudioManager.GetMusicVolume()); // the mixer has no MusicVol before Start
            // The frame runs Start, which pushes the saved volumes into the mixer.
            EngineHost.Frame(0.125f);
            Assert.Equal(0.1f, AudioManager.GetMusicVolume(), 4);
            Assert.Equal(0.5f, AudioManager.GetSoundVolume(), 4); // BaseSoundVolume
        }

        /// <summary>
        /// Each 0.5 s clip takes four frames. After three frames both sources are still busy, so
        /// the 3 s clip finds no free source. After five frames both have returned, and neither
        /// took the dropped clip.
        /// </summary>
        [Fact]
        public void PoolSourcesReturnWhenTheirClipEnds()
        {
            AudioManager m = Manager(2);
            AudioManager.PlaySound(Clip("a", 0.5f));
            AudioManager.PlaySound(Clip("b", 0.5f));
            Assert.Equal(2, Playing(m));
            Host.Frames(3, 0.125f);
            AudioManager.PlaySound(Clip("long", 3f));     // pool empty: dropped
            Host.Frames(2, 0.125f);
            Assert.All(Sources(m), s => Assert.False(s.Active));
            AudioManager.PlaySound(Clip("a", 0.5f));
            AudioManager.PlaySound(Clip("b", 0.5f));
            Assert.Equal(2, Playing(m));
        }

        [Fact]
        public void PitchedSoundEndsSoonerAndTheReusedSourceGoesBackToPitchOne()
        {
            AudioManager m = Manager(1);
            AudioSource source = Sources(m)[0].GetComponent<AudioSource>();
            AudioManager.PlayPitchSound(Clip("up", 1f), 2f);
            Assert.Equal(2f, source.pitch);
            // A 1 s clip at pitch 2 ends after 0.5 s, which is four frames.
            Host.Frames(4, 0.125f);                                    // 1 s at pitch 2
            Assert.False(Sources(m)[0].Active);
            // The tests expect a source taken from the pool to reset to pitch 1 and take the new
            // volume. The 0.25 s clip then ends within two frames.
            AudioManager.PlaySound(Clip("next", 0.25f), 0.5f);
            Assert.Equal((1f, 0.5f), (source.pitch, source.volume));
            Host.Frames(2, 0.125f);
            Assert.False(Sources(m)[0].Active);
        }

        [Fact]
        public void MuteSilencesPlayingSoundsAndBlocksNewOnes()
        {
            // The tests expect muting to cover the music source and every pooled source, and
            // expect a sound started while muted not to start at all.
            AudioManager m = Manager(2);
            AudioManager.PlaySound(Clip("a", 1f));
            AudioManager.Mute();
            AudioManager.PlaySound(Clip("b", 1f));
            Assert.True(AudioManager.IsMuted && m.musicSource.mute);
            Assert.All(Sources(m), s => Assert.True(s.Mute));
            Assert.Equal(1, Playing(m));
            AudioManager.UnMute();
            AudioManager.PlaySound(Clip("b", 1f));
            Assert.Equal(2, Playing(m));
            Assert.False(m.musicSource.mute || Sources(m).Any(s => s.Mute));
        }

        [Fact]
        public void PauseFreezesSoundsDelaysAndMusicUntilUnPause()
        {
            AudioManager m = Manager(2);
            m.musicSource.clip = Clip("music", 2f);
            AudioManager.PlayMusic();
            AudioManager.PlaySound(Clip("a", 0.5f));
            AudioManager.PlaySoundAfterDelay(Clip("b", 0.25f), 0.25f);
            AudioManager.Pause();
            // 24 frames is 3 s, longer than the 2 s music and both sounds, so any of them that ran
            // during the pause would already have ended.
            Host.Frames(24, 0.125f);
            Assert.False(m.musicSource.isPlaying);
            Assert.All(Sources(m), s => Assert.False(s.Active));
            AudioManager.UnPause();
            Assert.True(m.musicSource.isPlaying);
            Host.Frames(1, 0.125f);
            Assert.Equal(1, Playing(m));                  // a resumed; b still waits its delay
            Host.Frames(1, 0.125f);
            Assert.Equal(2, Playing(m));
        }

        /// <summary>
        /// The registered prefab is the template that SoundPlayer clones for each one-shot sound.
        /// </summary>
        static void PlayerPrefab() { EngineHost.RegisterResource("SoundPlayer", EngineHost.Prefab("SoundPlayer").AddComponent<SoundPlayer>().gameObject); }

        [Fact]
        public void SoundListLooksUpByNameAndIndex()
        {
            Assert.Null(SoundList.Instance["click"]);     // no asset: an empty list
            // Destroying the empty instance that was just created makes the next Instance call
            // load the list registered below.
            Object.DestroyImmediate(SoundList.Instance);
            SoundList list = Sounds("click", "pop", "click");
            Assert.Same(list.sounds[0].audioClip, SoundList.Instance["click"]); // first wins
            Assert.Same(list.sounds[1].audioClip, SoundList.Instance[1]);
            Assert.Null(SoundList.Instance["none"]);
            // Index 3 is one past the three entries, and −1 is below them; both give null instead
            // of throwing.
            Assert.Null(SoundList.Instance[3]);
            Assert.Null(SoundList.Instance[-1]);
            // SoundPlayer sends names to AudioManager's pool, indexes to its own clones.
            PlayerPrefab();
            AudioManager m = Manager(2);
            SoundPlayer.PlaySound("pop");
            Assert.Equal(1, Playing(m));
            Assert.Empty(Players());
            SoundPlayer.PlaySound(0);
            Assert.Single(Players());
        }

        [Fact]
        public void SoundPlayerClonesPlayThenDestroyThemselves()
        {
            PlayerPrefab();
            // The second call has a delay of 0.25 s, so only the first clone sounds at once. After
            // two frames the first clone has ended and destroyed itself, and the second has
            // started. After two more frames it has gone too.
            SoundPlayer.PlaySound(Clip("a", 0.25f));
            SoundPlayer.PlaySound(Clip("b", 0.25f), 0.25f, 1f); // after 0.25 s
            SoundPlayer[] players = Players();
            Assert.Equal((true, false), (Sounding(players[0]), Sounding(players[1])));
            Host.Frames(2, 0.125f);
            Assert.True(players[0] == null);
            Assert.True(Sounding(players[1]));
            Host.Frames(2, 0.125f);
            Assert.True(players[1] == null);
            // While muted, neither form of PlaySound leaves a clone behind.
            SoundPlayer.MuteSound(true);
            SoundPlayer.PlaySound(Clip("c", 1f));
            SoundPlayer.PlaySound(Clip("c", 1f), 0f, 1f);
            Assert.Empty(Players());
        }

        /// <summary>
        /// The frame runs Start. The return value is null when an earlier MusicManager made this
        /// copy destroy itself.
        /// </summary>
        static MusicManager Music()
        {
            MusicManager mm = null;
            EngineHost.Build(() =>
            {
                mm = new GameObject("Music").AddComponent<MusicManager>();
                mm.GetComponent<AudioSource>().clip = Clip("song", 1f);
            });
            EngineHost.Frame(0.125f);
            return mm;
        }

        [Fact]
        public void MusicStartsLoopingAtTheSavedVolume()
        {
            // The expected order is: stopping at a saved volume of 0, playing again at a live
            // volume above 0, and leaving the saved value alone when SetVolume is called with
            // false. GetVolume reads the saved 0, not the live 0.75.
            MusicManager mm = Music();
            Assert.True(Music() == null);                 // a later copy goes
            Assert.True(MusicManager.IsPlaying && mm.GetComponent<AudioSource>().loop);
            MusicManager.Pause();
            Assert.False(MusicManager.IsPlaying);
            MusicManager.Resume();
            Assert.True(MusicManager.IsPlaying);
            Assert.Equal(0.5f, PlayerPrefs.GetFloat("MusicVolume")); // BaseVolume seeded
            MusicManager.SetVolume(0f);
            Assert.False(MusicManager.IsPlaying);
            mm.Volume = 0.75f;                            // live only, not saved
            Assert.True(MusicManager.IsPlaying);
            MusicManager.SetVolume(0.25f, false);
            Assert.Equal(0f, MusicManager.GetVolume());
            // Reset leaves persistentDataPath as it is, so the new manager reads the saved 0.
            EngineHost.Reset();
            Music();
            Assert.False(MusicManager.IsPlaying);         // a saved zero keeps it silent
        }

        [Fact]
        public void MusicFadesOutAndBackToTheVolumeBefore()
        {
            // The registered MusicFade prefab does the fading, and the tests expect it to remove
            // itself when the fade ends.
            EngineHost.RegisterResource("MusicFade", EngineHost.Prefab("MusicFade").AddComponent<MusicFade>().gameObject);
            PlayerPrefs.SetFloat("MusicVolume", 0.75f);
            MusicManager mm = Music();
            // After two frames, 0.25 s of a 0.5 s fade has passed, which is 0.75 × 0.5 = 0.375.
            // After four frames the volume is 0 and the music has stopped, but the saved 0.75 is
            // untouched, and FadePlay climbs back to it.
            mm.SendMessage("FadeStop", 0.5f);
            Host.Frames(2, 0.125f);
            Assert.Equal(0.375f, mm.Volume, 4);
            Host.Frames(2, 0.125f);
            Assert.Equal((0f, false, 0.75f), (mm.Volume, MusicManager.IsPlaying, PlayerPrefs.GetFloat("MusicVolume")));
            Assert.Null(Object.FindObjectOfType<MusicFade>());
            mm.SendMessage("FadePlay", 0.5f);
            Host.Frames(1, 0.125f);
            Assert.True(MusicManager.IsPlaying);
            Host.Frames(3, 0.125f);
            Assert.Equal(0.75f, mm.Volume, 4);
        }

        [Fact]
        public void SoundManagerSetsTheListenerVolume()
        {
            AudioListener.volume = 1f;
            // A frame runs Start. With no saved volume it seeds 0.5 into AudioListener.volume.
            // SetVolume then writes the listener, the preference and GetVolume together.
            new GameObject("Sound").AddComponent<SoundManager>();
            EngineHost.Frame(0.125f);
            Assert.Equal(0.5f, AudioListener.volume);     // BaseVolume seeded
            SoundManager.SetVolume(0.25f);
            Assert.Equal((0.25f, 0.25f, 0.25f), (AudioListener.volume, PlayerPrefs.GetFloat("SoundVolume"), SoundManager.GetVolume()));
        }
    }
}
