/*
 * Plays background music through one AudioSource and effects through two pools of AudioSources,
 * with clips looked up by name in two dictionaries that callers fill through AddBGM and AddFX.
 * Awake runs Initialize, which builds both pools, applies volumes, prepares the round-robin
 * enumerator, creates the dictionaries and restores the mute flags from stored preferences. Each
 * source plays at its channel volume times the base volume, and muting deactivates a root object
 * instead of changing volume.
 */
using System.Collections.Generic;
using UnityEngine;

[Singleton(CreateInstance = true, DontDestroyOnLoad = true)]
public class SoundManager : SingletonBehaviour<SoundManager>
{
    public enum SoundType
    {
        BGM = 1,
        FX,
    }

    [SerializeField, Range(0f, 1f)]
    private float m_fBaseVol = 0.5f;

    [SerializeField]
    private Transform m_oBGMRoot;
    [SerializeField]
    private Transform m_oFXOnceRoot;
    [SerializeField]
    private Transform m_oFXLoopRoot;

    [SerializeField]
    private bool m_bBGMMute;
    [SerializeField]
    private bool m_bFXMute;
    
    [Range(0f, 1f), SerializeField]
    private float m_fBGMVol = 1f;
    [Range(0f, 1f), SerializeField]
    private float m_fFXVol = 1f;

    [Space(10f), SerializeField]
    private AdvancedOption m_oOption;

    private List<AudioSource> m_listOnceFXAudios = new List<AudioSource>();
    private List<AudioSource> m_listLoopFXAudios = new List<AudioSource>();
    private LocalPrefs.Sound localPrefsSoundInfoCache_;

    private AudioSource m_oBGMAudio;

    private IEnumerator<AudioSource> m_oOnceListEnumer;

    /// <summary>
    /// Reapplies both channel volumes so the new base takes effect at once; for example, base 0.5
    /// and effects 0.8 give each effect source a volume of 0.4.
    /// </summary>
    public float gs_fBaseVol
    {
        set
        {
            m_fBaseVol = value;

            SetBGMVolum(m_fBGMVol);
            SetFXVolum(m_fFXVol);
        }

        get { return m_fBaseVol; }
    }

    public float gs_fBGMVol
    {
        set
        {
            m_fBGMVol = value;

            SetBGMVolum(m_fBGMVol);
        }

        get { return m_fBGMVol; }
    }

    public float gs_fFXVol
    {
        set
        {
            m_fFXVol = value;

            SetFXVolum(m_fFXVol);
        }

        get { return m_fFXVol; }
    }

    /// <summary>
    /// Stores the flag in the sound preferences and saves them before toggling the music root, so
    /// the setting survives a restart.
    /// </summary>
    public bool gs_bBGMMute
    {
        set
        {
            m_bBGMMute = value;
            localPrefsSoundInfoCache_.m_bBGMMute = value;
            localPrefsSoundInfoCache_.Save();

            SetBGMMute(m_bBGMMute);
        }

        get { return m_bBGMMute; }
    }

    public bool gs_bFXMute
    {
        set
        {
            m_bFXMute = value;
            localPrefsSoundInfoCache_.m_bFXMute = value;
            localPrefsSoundInfoCache_.Save();

            SetFXMute(m_bFXMute);
        }

        get { return m_bFXMute; }
    }

    /// <summary>
    /// Both dictionaries stay null until Initialize runs, so adding or playing before Awake fails.
    /// </summary>
    public Dictionary<string, AudioClip> m_dicBGM { get; private set; }
    public Dictionary<string, AudioClip> m_dicFX { get; private set; }

    protected override void Awake()
    {
        base.Awake();

        Initialize();
    }

    /// <summary>
    /// A duplicate name is logged and rejected with false, and the existing clip stays in place.
    /// </summary>
    public bool AddBGM(string name, AudioClip audioClip)
    {
        if (m_dicBGM.ContainsKey(name))
        {
            Debug.LogError("Already include name " + name);
            return false;
        }

        m_dicBGM.Add(name, audioClip);
        return true;
    }

    public bool RemoveBGM(string name)
    {
        return m_dicBGM.Remove(name);
    }

    public bool AddFX(string name, AudioClip audioClip)
    {
        if (m_dicFX.ContainsKey(name))
        {
            Debug.LogError("Already include name " + name);
            return false;
        }

        m_dicFX.Add(name, audioClip);
        return true;
    }

    public bool RemoveFX(string name)
    {
        return m_dicFX.Remove(name);
    }

    public void PlaySound(SoundType _eType, string _strSoundName, bool _bLoopFX = false)
    {
        if (_eType == SoundType.BGM)
            PlayBGM(_strSoundName);
        else if (_eType == SoundType.FX)
        {
            if (_bLoopFX)
                PlayFXLoop(_strSoundName);
            else
                PlayFXOnce(_strSoundName);
        }
        else
            Debug.Log("CSoundManager.cs: PlaySound() -> Invalid Type.");
    }

    /// <summary>
    /// Any type other than BGM is treated as an effect; the name is ignored for music because only
    /// one music source exists.
    /// </summary>
    public void StopSound(SoundType _eType, string _strName, bool _bIsLoopFX = true)
    {
        if (_eType == SoundType.BGM)
            StopBGM();
        else
            StopFX(_strName, _bIsLoopFX);
    }

    private void StopBGM()
    {
        m_oBGMAudio.Stop();
    }

    /// <summary>
    /// Sources are matched by the AudioClip's own name, not by the dictionary key used to play it,
    /// and every source holding a clip with that name is stopped.
    /// </summary>
    private void StopFX(string _strName, bool _bIsLoopSound = true)
    {
        List<AudioSource> _ListTargetAudios = _bIsLoopSound ? m_listLoopFXAudios : m_listOnceFXAudios;

        for (int i = 0; i < _ListTargetAudios.Count; ++i)
        {
            if (_ListTargetAudios[i].clip == null)
                continue;

            if (_ListTargetAudios[i].clip.name.Equals(_strName))
                _ListTargetAudios[i].Stop();
        }
    }

    public void StopAllFX()
    {
        for (int i = 0; i < m_listLoopFXAudios.Count; ++i)
            m_listLoopFXAudios[i].Stop();

        for (int i = 0; i < m_listOnceFXAudios.Count; ++i)
            m_listOnceFXAudios[i].Stop();
    }

    /// <summary>
    /// The order matters: the enumerator is created only after the pool is filled, because adding
    /// to a List invalidates its enumerators, and the preferences object must be loaded before the
    /// mute setters write to it.
    /// </summary>
    private void Initialize()
    {
        m_oBGMAudio = m_oBGMRoot.GetComponent<AudioSource>();

        InitFXPool();
        gs_fBaseVol = m_fBaseVol;

        m_oOnceListEnumer = m_listOnceFXAudios.GetEnumerator();

        m_dicBGM = new Dictionary<string, AudioClip>();
        m_dicFX = new Dictionary<string, AudioClip>();

        localPrefsSoundInfoCache_ = LocalPrefs.GetCategory<LocalPrefs.Sound>();
        gs_bBGMMute = localPrefsSoundInfoCache_.m_bBGMMute;
        gs_bFXMute = localPrefsSoundInfoCache_.m_bFXMute;
    }

    private void PlayBGM(string _strClipName)
    {
        AudioClip _oBGMClip = null;
        if (!m_dicBGM.TryGetValue(_strClipName, out _oBGMClip))
        {
            Debug.LogError("CSoundManager.cs: PlaySound() -> Invalid clip name.");
            return;
        }

        m_oBGMAudio.clip = _oBGMClip;
        m_oBGMAudio.Play();

        Debug.Log(string.Format("CSoundManager.cs: PlaySound() -> {0}", _oBGMClip.name));
    }

    private void PlayFXOnce(string _strClipName)
    {
        AudioClip _oFXClip = null;
        if (!m_dicFX.TryGetValue(_strClipName, out _oFXClip))
        {
            Debug.LogError("CSoundManager.cs: PlaySound() -> Invalid clip name. " + _strClipName);
            return;
        }

        // Steps to the next one-shot source and wraps to the first one after the last. With a pool
        // of 5, the sixth call reuses source 0 and replaces whatever that source was still
        // playing.
        if (!m_oOnceListEnumer.MoveNext())
        {
            m_oOnceListEnumer.Reset();
            m_oOnceListEnumer.MoveNext();
        }

        // While effects are muted, the roots are inactive, so nothing plays; the enumerator has
        // still advanced by one.
        if (!m_oOnceListEnumer.Current.gameObject.activeInHierarchy)
            return;

        m_oOnceListEnumer.Current.clip = _oFXClip;
        m_oOnceListEnumer.Current.Play();
        
        Debug.Log(string.Format("CSoundManager.cs: PlaySound() -> {0} (OneShot)", _oFXClip.name));
    }

    private void PlayFXLoop(string _strClipName)
    {
        AudioClip _oFXClip = null;
        if (!m_dicFX.TryGetValue(_strClipName, out _oFXClip))
        {
            Debug.Log("CSoundManager.cs: PlaySound() -> Invalid clip name.");
            return;
        }

        // Looping effects are never interrupted: if every looping source is busy, the request is
        // dropped.
        AudioSource _oUsableAudio = GetUsableAudio(m_listLoopFXAudios);
        if (_oUsableAudio == null)
        {
            Debug.Log("CSoundManager.cs: Can't play loop FX sound. Usable audio clip not found.");
            return;
        }

        if (!_oUsableAudio.gameObject.activeInHierarchy)
            return;

        _oUsableAudio.clip = _oFXClip;
        _oUsableAudio.Play();

        Debug.Log(string.Format("CSoundManager.cs: PlaySound() -> {0} (Loop)", _oFXClip.name));
    }

    /// <summary>
    /// Muting deactivates the whole root object rather than setting the volume to zero.
    /// </summary>
    private void SetBGMMute(bool _bVal)
    {
        m_oBGMRoot.gameObject.SetActive(!_bVal);
    }
    
    private void SetFXMute(bool _bVal)
    {
        m_oFXOnceRoot.gameObject.SetActive(!_bVal);
        m_oFXLoopRoot.gameObject.SetActive(!_bVal);
    }
    
    /// <summary>
    /// Each pooled object is named by its index as two digits, such as 00 and 01. Only the loop
    /// pool gets loop set to true, and volumes are applied afterwards through gs_fBaseVol.
    /// </summary>
    private void InitFXPool()
    {
        for (int i = 0; i < m_oOption.m_iOnceFXPoolSize; ++i)
        {
            GameObject _oGameObj = new GameObject(string.Format("{0:00}", i));
            AudioSource _oAudioSource = _oGameObj.AddComponent<AudioSource>();
            _oAudioSource.playOnAwake = false;
            AddChild(m_oFXOnceRoot, _oGameObj.transform);

            m_listOnceFXAudios.Add(_oAudioSource);
        }

        for (int i = 0; i < m_oOption.m_iLoopFXPoolSize; ++i)
        {
            GameObject _oGameObj = new GameObject(string.Format("{0:00}", i));
            AudioSource _oAudioSource = _oGameObj.AddComponent<AudioSource>();
            _oAudioSource.playOnAwake = false;
            _oAudioSource.loop = true;
            AddChild(m_oFXLoopRoot, _oGameObj.transform);

            m_listLoopFXAudios.Add(_oAudioSource);
        }
    }

    /// <summary>
    /// The null check covers a music root that has no AudioSource component.
    /// </summary>
    private void SetBGMVolum(float _fVol)
    {
        m_fBGMVol = _fVol;
        if (null != m_oBGMAudio)
            m_oBGMAudio.volume = m_fBGMVol * m_fBaseVol;
    }

    private void SetFXVolum(float _fVol)
    {
        m_fFXVol = _fVol;

        for (int i = 0; i < m_listOnceFXAudios.Count; ++i)
            m_listOnceFXAudios[i].volume = _fVol * m_fBaseVol;

        for (int i = 0; i < m_listLoopFXAudios.Count; ++i)
            m_listLoopFXAudios[i].volume = _fVol * m_fBaseVol;
    }

    /// <summary>
    /// Resets the local transform so that each pooled source sits exactly at its parent's position.
    /// </summary>
    private void AddChild(Transform _oParent, Transform _oChild)
    {
        _oChild.parent = _oParent;
        _oChild.localPosition = Vector3.zero;
        _oChild.localScale = Vector3.one;
        _oChild.localRotation = Quaternion.identity;
    }

    /// <summary>
    /// Returns the first source that is not playing, or null if every source is busy or the list is
    /// empty.
    /// </summary>
    private AudioSource GetUsableAudio(List<AudioSource> _listAudio)
    {
        for (int i = 0; i < _listAudio.Count; ++i)
            if (!_listAudio[i].isPlaying)
                return _listAudio[i];

        return null;
    }

    [System.Serializable]
    private class AdvancedOption
    {
        public int m_iOnceFXPoolSize = 5;
        public int m_iLoopFXPoolSize = 5;
    }
}
