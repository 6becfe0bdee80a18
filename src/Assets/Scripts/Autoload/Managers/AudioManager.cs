/*
 * Plays looping background music through one AudioSource, which Awake creates on a new GameObject
 * named "AudioSourceGameObject"; Awake must therefore run before any play call.
 * PlayBackgroundSound loads a clip from Resources by name and passes it to PlaySound at volume 1.
 * Assigning the clip to that single source replaces whatever was playing, so only one background
 * track plays at a time.
 */
using UnityEngine;

/// <summary>   声音管理器
/// 管理【声音的播放】
/// </summary>
public class AudioManager : BaseManager
{
    //游戏中 场景的音源
    private AudioSource audioSource_Bg;
    public AudioManager(GlobalControl globalControl) : base(globalControl)
    {

    }
    public override void Awake()
    {
        GameObject gameObject_BgAudio =  new GameObject("AudioSourceGameObject");
        audioSource_Bg = gameObject_BgAudio.AddComponent<AudioSource>();
    }

    public override void Start()
    {
    }

    public override void Update()
    {
    }

    /// <summary>   播放背景音乐
    /// 
    /// </summary>
    /// <param name="clipName"></param>
    public void PlayBackgroundSound(string clipName) 
    {
        PlaySound(audioSource_Bg, Resources.Load<AudioClip>(clipName), 1f,true);         
    }


    /// <summary>   播放声音
    /// 
    /// </summary>
    /// <param name="audioSource"></param>
    /// <param name="audioClip"></param>
    /// <param name="volume"></param>
    private void PlaySound(AudioSource audioSource, AudioClip audioClip, float volume,bool isLoop = false)
    {
        audioSource.clip = audioClip;
        audioSource.loop = isLoop;
        audioSource.volume = volume;
        audioSource.Play();
    }





}
