/*
 * Plays sound effects and background music for the game from one object that is created on first
 * access to Instance and kept across scene loads. Sound effects run on a pool of AudioSource
 * components: GetAudioSource moves a source from the free list to the busy list, and
 * FreeAudioSource moves it back. A source is freed when StopSound is called, or when the coroutine
 * started for a non-looping sound sees playback end. Music plays on one source taken from that
 * pool and held in musicSource. Sound clips are resolved from event enums through the SoundsConfig
 * asset, music clips through a fixed name table, and both are cached by resource path. Both Notify
 * overloads do nothing while their channel is disabled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Game.Base.Configs;
using DG.Tweening;

namespace Game.Base
{
	public sealed class AudioManager : MonoBehaviour
	{

        /// <summary>
        /// Groups start at explicit values 0, 100 and 200, and members after each start count up by
        /// one, so ATTACK_START is 101 and ICE_BLOCK is 201. Inserting a member inside a group
        /// renumbers the members after it. NONE is ignored by Notify.
        /// </summary>
        public enum SoundEvent
        {
            NONE = -1,

            //MENU_SOUND
            BUTTON_CLICK = 0,
            WINDOW_SHOW,
            WINDOW_HIDE,
            //LEVEL_EDITOR_SOUND
            FIELD_SWITCH = 100,
            //MAIN_SOUND
            ATTACK_START,
            ATTACK_END,
            MATCHING1,
            MATCHING2,
            STAR1,
            STAR2,
            STAR3,
            //HEROES_SOUND
            ORC_AXE_ATTACK,
            KNIGHT_SWORD1,
            KNIGHT_SWORD2,
            KNIGHT_SWORD3,
            SKELETON_SWORD1,
            SKELETON_SWORD2,
            OGRE_CLUB_ATTACK,
            WIZARD_MAGIC_ATTACK,
            //WALLS_SOUND
            WALL_TAKE_DAMAGE,
            WALL_IGNORE_DAMAGE,
            WALL_DESTROY,
            MAGIC_FIRE_BURN,
            //BOOSTERS_SOUND
            ADD_BONUS_MOVE = 200,
            ICE_BLOCK,
            LIGHTING,
            METEORS_BOOM,
            METEORS_WHOSH,
            MIND_CONTROL_BOOSTER,
            COLORING_BOOSTER,
            CLEANSE_BOOSTER,
            UNDO_MOVES,
            //CHESTS_SOUND
            CHEST_SHOW,
            CHEST_OPEN,
            CHEST_JUMP,
            CHEST_AMBIENT
        }

        public enum MusicEvent
        {
            /// <summary>
            /// Handled in Notify by a fade-out; it never maps to a clip.
            /// </summary>
            MUSIC_STOP = 0,
            MAP_OPEN,
            LEVEL_START,
            ATTACK_START,
            ATTACK_END,
            ASK_CONTINUE,
            LEVEL_LOSE,
            LEVEL_WIN
        }
   
        
        /// <summary>
        /// Sources currently playing a sound that was requested with playOneAtTime, keyed by event.
        /// A repeat request rewinds that source instead of taking a new one, and FreeAudioSource
        /// removes the entry.
        /// </summary>
        private Dictionary<SoundEvent, AudioSource> activeRestartableSounds;
        private List<AudioSource> freeAudioSources;
        private List<AudioSource> busyAudioSources;
        private AudioSource musicSource;
        /// <summary>
        /// Caches Resources.Load results by path. A failed load is cached too, as null, so it is
        /// not retried.
        /// </summary>
        private Dictionary<string, AudioClip> loadedClips;
        /// <summary>
        /// The pending release coroutine for each busy non-looping source, kept so StopSound can
        /// cancel it before freeing the source itself.
        /// </summary>
        private Dictionary<AudioSource, Coroutine> freeWaitRoutines;

        private const string MUSIC_PATH = "Audio/Music/{0}";
        private const string MAP_MUSIC_CLIP_NAME = "Match Warriors (Soundtrack)2";
        private const string ATTACK_MUSIC_CLIP_NAME = "attack";
        private const string MATCHING_MUSIC_CLIP_NAME = "matching";
        private const string CONTINUE_MUSIC_CLIP_NAME = "Continue";
        private const string LEVEL_LOSE_MUSIC_CLIP_NAME = "Lose";
        private const string LEVEL_WIN_MUSIC_CLIP_NAME = "Win";
        private const string WINDOW_SHOW_SOUND_NAME = "window_show";
        private const string WINDOW_HIDE_SOUND_NAME = "window_hide";

        /// <summary>
        /// The fade-out tween started by MUSIC_STOP; null when none is pending. The ATTACK_END
        /// fades are not stored here.
        /// </summary>
        private Tweener musicTweener;
        private SoundsConfig soundConfig;

        private bool soundEnabled;
        private bool musicEnabled;

		private static AudioManager instance;

        /// <summary>
        /// The first access builds a GameObject, adds the manager to it and runs Init. Init marks
        /// the object to survive scene loads, so the same instance serves later scenes.
        /// </summary>
        public static AudioManager Instance
        {
			get{
				if(instance == null)
				{
					GameObject go = new GameObject("Audio Manager");
					instance = go.AddComponent<AudioManager>();
					instance.Init();
				}
				return instance;
			}
        }

        /// <summary>
        /// Saves the setting to PlayerParams and mutes or unmutes every pooled source except the
        /// music source, whether idle or playing, so music keeps its own setting.
        /// </summary>
        public void EnableSound(bool enable)
        {
            soundEnabled = enable;
			PlayerParams.SoundEnabled = enable;
            for (int i = 0; i < freeAudioSources.Count; i++)
            {
                if(freeAudioSources[i] != musicSource)
                {
                    freeAudioSources[i].mute = !enable;
                }
            }
            for (int i = 0; i < busyAudioSources.Count; i++)
            {
                if (busyAudioSources[i] != musicSource)
                {
                    busyAudioSources[i].mute = !enable;
                }
            }
        }

        /// <summary>
        /// Also where the music source is first taken from the pool. Init calls this, so
        /// musicSource exists before any music event arrives.
        /// </summary>
        public void EnableMusic(bool enable)
        {
            musicEnabled = enable;
			PlayerParams.MusicEnabled = enable;
            if(musicSource == null)
            {
                musicSource = GetAudioSource();
            }
            musicSource.mute = !enable;
        }

        /// <summary>
        /// Works only if the event's clip has already been loaded. It frees the first busy source
        /// that is playing that clip, after cancelling the source's pending release so the
        /// coroutine cannot free it a second time. If several sources play the clip, only one is
        /// stopped.
        /// </summary>
        public void StopSound(SoundEvent activeSoundType)
        {
            SoundClipItem item = soundConfig.clipsMap.Find(iter => iter.soundEvent == activeSoundType);
            if(loadedClips.ContainsKey(item.path))
            {
                AudioClip clip = loadedClips[item.path];
                AudioSource source = busyAudioSources.Find(iter => iter.clip == clip && iter.isPlaying);
                if(source != null)
                {
                    Coroutine waitRoutine;
                    if (freeWaitRoutines.TryGetValue(source, out waitRoutine))
                    {
                        StopCoroutine(waitRoutine);
                        freeWaitRoutines.Remove(source);
                    }
                    FreeAudioSource(source, activeSoundType);
                }
            }
            else
            {
                Debug.LogError("cant stop clip " + activeSoundType);
            }
        }

        public void Notify(MusicEvent eventType)
        {
            if(!musicEnabled)
            {
                return;
            }
            // Fades to silence over one second, then stops the source, clears its clip and
            // restores volume 1, so the next track starts at full volume.
            if(eventType == MusicEvent.MUSIC_STOP)
            {
                musicTweener = musicSource.DOFade(0, 1.0f).OnComplete(() => {
                    musicSource.Stop();
                    musicSource.clip = null;
                    musicTweener = null;
                    musicSource.volume = 1.0f;
                });
                return;
            }

            if(musicTweener != null)
            {
                // Completing with callbacks runs a pending stop's reset at once, so the new clip
                // starts on a stopped source at volume 1.
                musicTweener.Complete(true);
            }
            // The map, level-start and both attack events loop; continue, lose and win play once.
            bool loop = false;
            float delay = 0;
            switch (eventType)
            {
                case MusicEvent.MAP_OPEN:
                    loop = true;
                    break;
                case MusicEvent.LEVEL_START:
                    loop = true;
                    break;
                case MusicEvent.ATTACK_START:
                    loop = true;
                    break;
                case MusicEvent.ATTACK_END:
                    // The volume dips to 0.3 over one second and rises back to 1 over the next.
                    // The clip change is delayed by one second so that it lands at the bottom of
                    // the dip.
                    musicSource.DOFade(0.3f, 1.0f);
                    musicSource.DOFade(1,1.0f).SetDelay(1.0f);
                    delay = 1.0f;
                    loop = true;
                    break;
            }
            PlayMusic(GetMusicClip(eventType), loop, delay);
        }

        public void Notify(SoundEvent eventType, bool playOneAtTime = false, bool loop = false)
        {
            if(!soundEnabled)
            {
                return;
            }
            if (eventType == SoundEvent.NONE)
            {
                return;
            }
            // A repeat request for a restartable sound that is still playing rewinds it to the
            // start instead of layering a second copy. Its release coroutine keeps waiting because
            // it re-checks the playing state.
            if (playOneAtTime)
            {
                if(activeRestartableSounds.ContainsKey(eventType))
                {
                    AudioSource source = activeRestartableSounds[eventType];
                    source.time = 0;
                    return;
                }
            }

            // Button clicks are dropped while a window show or hide sound is playing. The
            // isPlaying check is needed because freed sources keep their last clip.
            if (eventType == SoundEvent.BUTTON_CLICK)
            {
                AudioSource source = busyAudioSources.Find(audioSource => 
                {
                    if(audioSource.clip != null && (audioSource.clip.name == WINDOW_HIDE_SOUND_NAME || audioSource.clip.name == WINDOW_SHOW_SOUND_NAME))
                    {
                        if(audioSource.isPlaying)
                        {
                            return true;
                        }
                    }
                    return false;
                });
                if(source)
                {
                    return;
                }
            }
            AudioClip clip = GetSoundClip(eventType);
            if (clip != null)
            {
                AudioSource source = PlaySound(clip);
                source.loop = loop;
                // Looping sounds get no release coroutine and stay busy until StopSound frees
                // them.
                if(!loop)
                {
                    freeWaitRoutines[source] = StartCoroutine(WaitBeforeFreeAudiosource(clip.length, source, eventType));
                }
                if(playOneAtTime)
                {
                    // A key already present made Notify return earlier, so this Add never meets a
                    // duplicate.
                    activeRestartableSounds.Add(eventType, source);
                }
            }
        }

        /// <summary>
        /// Two sources are created up front. EnableMusic then takes one as the music source,
        /// leaving one free for sounds before the pool has to grow.
        /// </summary>
        private void Init()
        {
            soundEnabled = PlayerParams.SoundEnabled;
            musicEnabled = PlayerParams.MusicEnabled;
            busyAudioSources = new List<AudioSource>();
            freeAudioSources = new List<AudioSource>();
            activeRestartableSounds = new Dictionary<SoundEvent, AudioSource>();
            loadedClips = new Dictionary<string, AudioClip>();
            freeWaitRoutines = new Dictionary<AudioSource, Coroutine>();
            AddAudioSource();
            AddAudioSource();
            DontDestroyOnLoad(this.gameObject);
            soundConfig = Resources.Load<SoundsConfig>("Configs/SoundsMap");
            EnableMusic(PlayerParams.MusicEnabled);
            EnableSound(PlayerParams.SoundEnabled);
        }

        /// <summary>
        /// ATTACK_END and LEVEL_START map to the same track. MUSIC_STOP would hit the default
        /// branch, but Notify returns before calling this for it.
        /// </summary>
        private AudioClip GetMusicClip(MusicEvent musicEvent)
        {
            string clipName;
            switch (musicEvent)
            {
                case MusicEvent.MAP_OPEN:
                    clipName = MAP_MUSIC_CLIP_NAME;
                    break;
                case MusicEvent.LEVEL_START:
                    clipName = MATCHING_MUSIC_CLIP_NAME;
                    break;
                case MusicEvent.ATTACK_START:
                    clipName = ATTACK_MUSIC_CLIP_NAME;
                    break;
                case MusicEvent.ATTACK_END:
                    clipName = MATCHING_MUSIC_CLIP_NAME;
                    break;
                case MusicEvent.ASK_CONTINUE:
                    clipName = CONTINUE_MUSIC_CLIP_NAME;
                    break;
                case MusicEvent.LEVEL_LOSE:
                    clipName = LEVEL_LOSE_MUSIC_CLIP_NAME;
                    break;
                case MusicEvent.LEVEL_WIN:
                    clipName = LEVEL_WIN_MUSIC_CLIP_NAME;
                    break;
                default:
                    Debug.LogError("Event not defined");
                    return null;
            }
            return GetClip(string.Format(MUSIC_PATH, clipName));
        }

        /// <summary>
        /// Uses the first config entry for the event. An empty path is logged and gives no clip, so
        /// Notify plays nothing.
        /// </summary>
        private AudioClip GetSoundClip(SoundEvent soundEvent)
        {
            SoundClipItem item = soundConfig.clipsMap.Find(iter => iter.soundEvent == soundEvent);
            if(!string.IsNullOrEmpty(item.path))
            {
                return GetClip(item.path);
            }
            Debug.LogError("Clip path not defined");
            return null;
        }

        private AudioClip GetClip(string clipName)
        {
            AudioClip clip;
            if (!loadedClips.ContainsKey(clipName))
            {
                clip = Resources.Load<AudioClip>(clipName);
                loadedClips.Add(clipName, clip);
            }
            else
            {
                clip = loadedClips[clipName];
            }
            return clip;
        }

        private void AddAudioSource()
        {
            freeAudioSources.Add(this.gameObject.AddComponent<AudioSource>());
        }

        private AudioSource PlaySound(AudioClip clip)
        {
           AudioSource source =  GetAudioSource();
            source.clip = clip;
            source.Play();
            return source;
        }

        /// <summary>
        /// Changes track only when the requested clip differs from the current one, so repeating an
        /// event does not restart its music, and in that case the loop flag is not updated either.
        /// The comparison is made at call time, before any delay.
        /// </summary>
        private void PlayMusic(AudioClip clip, bool loop, float delay)
        {
            if (musicSource == null)
            {
                musicSource = GetAudioSource();
            }
            if (musicSource.clip != clip)
            {
                Helpers.InvokeDelegate invoke = () =>
                {
                    musicSource.loop = loop;
                    musicSource.clip = clip;
                    musicSource.Play();
                };
                if (delay != 0)
                {
                    Helpers.Invoke(invoke, delay);
                }
                else
                {
                    invoke();
                }
            }
        }

        /// <summary>
        /// Takes the oldest free source and adds one new component when none is free; the pool
        /// never shrinks.
        /// </summary>
        private AudioSource GetAudioSource()
        {
            AudioSource source = null;
            if (freeAudioSources.Count == 0)
            {
                AddAudioSource();
            }
            source = freeAudioSources[0];
            freeAudioSources.RemoveAt(0);
            busyAudioSources.Add(source);
            return source;
        }

        /// <summary>
        /// First waits the clip length, then, while the source still plays, waits the time left.
        /// For example, a 2 s clip rewound at 1.5 s is at 0.5 s after the first wait and then waits
        /// 1.5 s more. The routine removes its own entry before freeing the source.
        /// </summary>
        private IEnumerator WaitBeforeFreeAudiosource(float clipLength, AudioSource source, SoundEvent eventType)
        {
            yield return new WaitForSeconds(clipLength);
            while(source.isPlaying)
            {
                yield return new WaitForSeconds(clipLength - source.time);
            }
            freeWaitRoutines.Remove(source);
            FreeAudioSource(source, eventType);
        }

        /// <summary>
        /// Clears any restartable entry for the event and stops the source before returning it to
        /// the free list. The source's clip is kept.
        /// </summary>
        private void FreeAudioSource(AudioSource source, SoundEvent eventType)
        {
            if (activeRestartableSounds.ContainsKey(eventType))
            {
                activeRestartableSounds.Remove(eventType);
            }
            source.Stop();
            busyAudioSources.Remove(source);
            freeAudioSources.Add(source);
        }
    }
}
