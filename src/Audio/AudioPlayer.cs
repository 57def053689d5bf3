/*
 * Plays background music and one-shot effects by instantiating a prefab with an AudioSource for
 * each sound. Restaurant and menu music are tracked in two lists. Starting one kind fades the
 * other kind's sources toward the minimum volume, and a source whose object name already exists in
 * the list is faded back up instead of a new one being added. Fade drives volume with DOTween; for
 * new sources, it starts playback and records them in the list when the tween starts. Effects play
 * once, and their objects are destroyed after the clip length.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace Audio
{
    public class AudioPlayer : MonoBehaviour
    {
        public static AudioPlayer Instance;

        [Header("Fade Parameters")]
        [SerializeField][Range(0, 5)] private float fadeDuration;
        [SerializeField][Range(0, 1)] private float minValueVolume;
        [SerializeField][Range(0, 1)] private float maxValueVolume = 1;

        [SerializeField] private GameObject musicPrefab;
        
        /// <summary>
        /// Filled by Fade when a new source's tween starts, not when the source is created.
        /// </summary>
        internal List<AudioSource> RestaurantAudioList = new List<AudioSource>();
        internal List<AudioSource> MenuAudioList       = new List<AudioSource>();

        [Header("Restaurant Sounds")]
        [SerializeField] private List<SoundParameters> bgSoundListForRestaurantAC    = new List<SoundParameters>();
        
        [Header("Menu Sound")]
        [SerializeField] private SoundParameters bgSoundForMenuAC = new SoundParameters();
        
        [Header("SFX Sounds")]
        [SerializeField] private SoundParameters sfxSoundCurrency    = new SoundParameters();
        [SerializeField] private SoundParameters sfxSoundCatchThief    = new SoundParameters();
        [SerializeField] private SoundParameters sfxSoundTapCustomer    = new SoundParameters();
        [SerializeField] private SoundParameters sfxSoundButtons    = new SoundParameters();
        [SerializeField] private SoundParameters sfxSoundUpgrade   = new SoundParameters();
        
        private void Awake()
        {
            if (Instance != null)
            {
                Destroy(this);
                return;
            }

            Instance = this;
        }

        public void SoundForRestaurant(RestaurantSoundType songType)
        {
            // Menu music is faded down, not stopped, so those sources keep playing at
            // minValueVolume.
            PauseAll(MenuAudioList);
            
            GameObject music = Instantiate(musicPrefab, transform);
            AudioSource audio = music.GetComponent<AudioSource>();
            // The name carries the enum index, so Restaurant3 gives "RestaurantSound #2". The loop
            // below matches on this name to find an existing source.
            audio.gameObject.name = "RestaurantSound #" + (int) songType;

            // songType doubles as a list index, so the list needs an entry for each enum value
            // used.
            audio.clip   = bgSoundListForRestaurantAC[(int) songType].AudioClip_;
            audio.volume = bgSoundListForRestaurantAC[(int) songType].Volume;
            audio.loop   = bgSoundListForRestaurantAC[(int) songType].Loop;
            
            if (RestaurantAudioList.Count <= 0)
            {
                Fade(true, audio, false, RestaurantAudioList);
                return;
            }
            
            PauseAll(RestaurantAudioList);
        
            foreach (AudioSource a in RestaurantAudioList)
            {
                if (a.gameObject.name == audio.gameObject.name)
                {
                    // The new duplicate object is discarded, and the existing source, which kept
                    // playing at low volume, is raised to full volume.
                    Destroy(audio.gameObject);
                    Fade(true, a, true, RestaurantAudioList);
                    return;
                }
            }
            
            Fade(true, audio, false, RestaurantAudioList);
        }
        
        public void SoundForMenu()
        {
            PauseAll(RestaurantAudioList);
            
            GameObject music = Instantiate(musicPrefab, transform);
            AudioSource audio = music.GetComponent<AudioSource>();
            audio.gameObject.name = "MenuSound";

            audio.clip = bgSoundForMenuAC.AudioClip_;
            audio.volume = bgSoundForMenuAC.Volume;
            audio.loop = bgSoundForMenuAC.Loop;
            
            if (MenuAudioList.Count <= 0)
            {
                Fade(true, audio,false,MenuAudioList);
                return;
            }
            
            PauseAll(MenuAudioList);

            foreach (AudioSource a in MenuAudioList)
            {
                // Every menu source shares the name "MenuSound", so once a menu source has been
                // added, later calls reuse it.
                if (a.gameObject.name == audio.gameObject.name)
                {
                    Destroy(audio.gameObject);
                    Fade(true, a, true, MenuAudioList);
                    return;
                }
            }

            Fade(true, audio,false,MenuAudioList);
        }
        
        
        private void PlaySFXSound(SoundParameters soundParameters)
        {
            GameObject music = Instantiate(musicPrefab, transform);
            AudioSource audio = music.GetComponent<AudioSource>();
            // AudioClip_ is read again for the clip, so the name and the played clip can come from
            // separate random picks.
            audio.gameObject.name = "SFXSound - " + soundParameters.AudioClip_;

            audio.clip   = soundParameters.AudioClip_;
            audio.volume = soundParameters.Volume;
            audio.loop   = soundParameters.Loop;
            
            audio.Play();
            // Destroys the object after one clip length, which also ends looping effects.
            Destroy(music, audio.clip.length);
        }
        
        public enum RestaurantSoundType
        {
            Restaurant1,
            Restaurant2,
            Restaurant3,
            Restaurant4,
            Restaurant5
        }
        
        [System.Serializable]
        public class SoundParameters
        {
            public AudioClip AudioClip_
            {
                // Each read picks a random clip. The list must not be empty, since Range(0, 0)
                // returns 0 and index 0 is then out of range.
                get { return AudioClip[Random.Range(0, AudioClip.Count)]; }
            }

            [Range(0, 1)]
            public float Volume;
            public bool Loop;

            public List<AudioClip> AudioClip = new List<AudioClip>();
        }

        public void PlaySFXCurrency()
        {
            PlaySFXSound(sfxSoundCurrency);
        }

        public void PlaySFXCatchThief()
        {
            PlaySFXSound(sfxSoundCatchThief);
        }
        
        public void PlaySFXTapCustomer()
        {
            PlaySFXSound(sfxSoundTapCustomer);
        }

        public void PlaySFXButtons()
        {
            PlaySFXSound(sfxSoundButtons);
        }

        public void PlaySFXUpgrade()
        {
            PlaySFXSound(sfxSoundUpgrade);
        }
        
        public void PauseAll(List<AudioSource> audioSources)
        {
            if (audioSources.Count <= 0)
                return;
                    
            foreach (AudioSource a in audioSources)
                if (a.volume > 0)
                    Fade(false, a,false, null);
        }

        private void Fade(bool fadeIn, AudioSource source,bool unpause = false, List<AudioSource> audioSources = null)
        {
            if (fadeIn)
            {
                // On the reuse path, the source is already playing and listed, so only its volume
                // is raised.
                if (unpause)
                {
                    DOTween.To(x => source.volume = x, source.volume, maxValueVolume, fadeDuration)
                        .OnStart(() =>
                        {});
                    return;
                }
                
                // The tween starts from the volume set from SoundParameters and ends at
                // maxValueVolume. audioSources must be non-null here because OnStart adds to it.
                DOTween.To(x => source.volume = x, source.volume, maxValueVolume, fadeDuration)
                    .OnStart(() =>
                    {
                        source.Play();
                        audioSources.Add(source);
                    });
            }
            else
            {
                DOTween.To(x => source.volume = x, source.volume, minValueVolume, fadeDuration)
                    .OnComplete(() =>
                    {
                    });
            }
        }
    }
}
