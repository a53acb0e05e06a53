/*
 * Plays background music, one-shot 2D sounds and positioned 3D sounds under one persistent
 * "Audios" object built by Init. Init must run before any play call, because each play method
 * returns early while its AudioSource is null. Each 3D sound takes a pooled RunningAudio entry
 * whose source is a copy of the Audio3D object. PlayAudio3D records the entry in runningAudio and
 * raises per-clip and per-group counters, and Update, registered with GameManager in Init,
 * releases finished entries and lowers those counters.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class AudioManager
{
    public enum HitAudioType
    {
        None = 1000,
        Default = 0,
        Sword,
        Axe,
        Hammer,
        Spear,
        NumOfType
    }

    public enum HitMatType
    {
        Hard,
        Soft,
        Metal,
        NumOfType
    }

    public class AudioInfo 
    {
        public string audioPath;
        public AudioClip clip;
        public int subType;
    }

    /// <summary>
    /// Path of the clip now on the BGM source; PlayBGM compares requests against it and releases
    /// its bundle reference when the track changes.
    /// </summary>
    private string refMusicName;
    private static AudioManager instance = null;
    private AudioSource _audioBGM;
    private AudioSource _audio2D;
    private AudioSource _audio3D;

    private class RunningAudio
    {
        public AudioSource source;
        public string path;
        public int logicGroup;
    }

    private static GameObject _sourcePrefab;
    private static Transform _transPool;
    private Transform _trans3d;

    /// <summary>
    /// Limits used by PlayAudio3D; maxDistance becomes the 3D rolloff range in Init.
    /// </summary>
    private int maxCountPerClip = 2;
    private int maxRunningAudio = 12;
    private int maxDistance = 15;

    private List<RunningAudio> runningAudio = new List<RunningAudio>();
    /// <summary>
    /// Counts of running 3D sounds per path and per logic group; entries drop back to zero but stay
    /// in the dictionaries.
    /// </summary>
    private Dictionary<string, int> clipRunningCount = new Dictionary<string, int>();
    private Dictionary<int, int> groupRunningCount = new Dictionary<int, int>();

    private ObjectPool<RunningAudio> audioPool = new ObjectPool<RunningAudio>(OnGetAudioFromPool, null);

    public AudioManager()
    {
    }

    public static AudioManager GetInstance()
    {
        if (instance == null)
        {
            instance = new AudioManager();
        }
        return instance;
    }

    public void Init()
    {
        GameObject go = new GameObject("Audios");
        var trans = go.GetComponent<Transform>();

        GameObject bgm = new GameObject("AudioBGM");
        _audioBGM = bgm.AddComponent<AudioSource>();
        _audioBGM.spatialBlend = 0f;
        _audioBGM.transform.SetParent(trans);

        GameObject go2d = new GameObject("Audio2D");
        _audio2D = go2d.AddComponent<AudioSource>();
        _audio2D.spatialBlend = 0f;
        _audio2D.transform.SetParent(trans);

        GameObject go3d = new GameObject("Audio3D");
        // The Audio3D object is also the template that OnGetAudioFromPool copies, so the spatial
        // settings below carry over to every pooled source created afterwards.
        _sourcePrefab = go3d;
        _trans3d = go3d.GetComponent<Transform>();
        _trans3d.SetParent(trans);
        _audio3D = go3d.AddComponent<AudioSource>();
        _audio3D.spatialBlend = 1f;
        _audio3D.minDistance = 1f;
        _audio3D.maxDistance = maxDistance;

        GameObject poolRoot = new GameObject("AudioPool");
        _transPool = poolRoot.GetComponent<Transform>();
        _transPool.SetParent(trans);
        GameObject.DontDestroyOnLoad(trans);

        // Calling Init twice would register Update twice and build a second hierarchy.
        Singleton<GameManager>.GetInstance().AddUpdateDelegate(Update);
    }

    public void PlayHitAudio(Vector3 point, HitAudioType hitType, HitMatType matType)
    {
    }

    public void SetMusicVolume(float value)
    {
        if (_audioBGM != null)
        {
            _audioBGM.volume = value;
        }
    }

    public void SetEffectVolume(float value)
    {
        if (_audio2D != null)
        {
            _audio2D.volume = value;
        }

        // Pooled sources are copies made when first taken from the pool, so this volume reaches
        // only copies made later.
        if (_audio3D != null)
        {
            _audio3D.volume = value;
        }
    }

    public void PlayAudio2D(string path, float volume = 1f)
    {
        if (_audio2D == null)
        {
            return;
        }

        Singleton<ResourceHelper>.GetInstance().LoadAsync<AudioClip>(path, (clip, ab) =>
        {
            if (clip == null)
            {
                return;
            }
            _audio2D.PlayOneShot(clip, volume);
        });
    }

    public void PlayAudio3D(string path, Vector3 position)
    {
        // Uses group -1, which is counted as a real group because only group 0 is left out of the
        // group counter.
        PlayAudio3D(path, position, -1);
    }

    public void PlayAudio3D(string path, Vector3 position, int logicGroup)
    {
        if (_audio3D == null)
        {
            return;
        }

        // Example: with maxCountPerClip 2, a third request for a path while two of its sounds
        // still play is dropped.
        if (clipRunningCount.ContainsKey(path) && clipRunningCount[path] >= maxCountPerClip)
        {
            return;
        }

        // Once 12 sounds are running, a request is dropped only if its group is nonzero and
        // already has a running sound; group 0 and groups not yet playing still go past the limit.
        if (runningAudio.Count >= maxRunningAudio && logicGroup != 0 && groupRunningCount.ContainsKey(logicGroup) && groupRunningCount[logicGroup] > 0)
        {
            return;
        }

        var clip = Singleton<ResourceHelper>.GetInstance().Load<AudioClip>(path);
        var ra = audioPool.Get();

        ra.path = path;
        ra.logicGroup = logicGroup;
        ra.source.clip = clip;
        ra.source.Play();
        ra.source.transform.position = position;

        runningAudio.Add(ra);

        if (clipRunningCount.ContainsKey(path))
        {
            clipRunningCount[path]++;
        }
        else
        {
            clipRunningCount[path] = 1;
        }

        if (logicGroup != 0)
        {
            if (groupRunningCount.ContainsKey(logicGroup))
            {
                groupRunningCount[logicGroup]++;
            }
            else
            {
                groupRunningCount[logicGroup] = 1;
            }
        }

    }

    public void PlayBGM(string path)
    {
        if (_audioBGM == null)
        {
            return;
        }

        // Asking for the current track only resumes it if it has stopped, without reloading.
        if (path == refMusicName)
        {
            if (!_audioBGM.isPlaying)
            {
                _audioBGM.Play();
            }
            return;
        }

        Singleton<ResourceHelper>.GetInstance().LoadAsync<AudioClip>(path, (clip, ab) =>
        {
            if (clip != null)
            {
                // The old track is stopped and its bundle reference released only once the new
                // clip has loaded, so a failed load leaves the current music playing.
                _audioBGM.Stop();
                ResourceCache.RemoveBundelRef(refMusicName);
                refMusicName = path;
                _audioBGM.clip = clip;
                _audioBGM.loop = true;
                _audioBGM.Play();
            }
        });
    }

    public void Update()
    {
        // Each finished entry has its counters lowered and goes back to the pool; RemoveAll then
        // takes every non-playing entry out of the list.
        for (int i = 0; i < runningAudio.Count; ++i) 
        {
            var ra = runningAudio[i];
            if (!ra.source.isPlaying)
            {
                ra.source.Stop();

                if (ra.logicGroup != 0)
                {
                    groupRunningCount[ra.logicGroup]--;
                }
                clipRunningCount[ra.path]--;

                audioPool.Release(ra);
            }
        }
        runningAudio.RemoveAll(a => !a.source.isPlaying);
    }

    private static void OnGetAudioFromPool(RunningAudio ra)
    {
        // Only an entry without a source gets one, a copy of the Audio3D template parented under
        // the pool root; reused entries keep their source.
        if (ra.source == null)
        {
            var go = GameObject.Instantiate(_sourcePrefab);
            go.transform.SetParent(_transPool);

            ra.source = go.GetComponent<AudioSource>();
        }
    }

    public void StopBGM()
    {
        if (_audioBGM)
            _audioBGM.Stop();
    }

    public static void PlayClick()
    {
        GetInstance().PlayAudio2D("Assets/Art/Sound/button_click.mp3");
    }
}
