using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Plays the sound effects and the background music. Clips are loaded from Resources/Sounds/SE
/// and Resources/Sounds/BGM by the enum names.
/// </summary>
public class SoundManager : MonoBehaviour
{
    public enum SE
    {
        AttackItem,
        AttackMiss,
        Avoid,
        BlackSmith,
        ButtonPush,
        CardMatch,
        FootStep,
        Gameover,
        HpRecoverry,
        LvUp,
        Magic_Flame,
        Magic_Ice,
        Magic_Thunder,
        MonsterAttack,
        Monster_Attack,
        Monster_Cry,
        Monster_Curse,
        Monster_Cut,
        Monster_Magic,
        Monster_Poison,
        Monster_Stone,
        Monster_bleed,
        Monster_palaly,
        SkillUse,
        Stab,
        TresureBomb,
        TresureGet,
        WinBattle,
    }

    public enum BGM
    {
        Dungeon,
        NormalBattle,
        BossBattle,
        LastBossBattle,
    }

    const string KEY_VOLUME = "SoundManager.Volume";
    const int MaxVolume = 3;

    AudioSource audioSourceBGM;
    AudioSource audioSourceSE;

    BGM currentBGM;
    Coroutine fadeCoroutine;
    int volume = MaxVolume;

    /// <summary>
    /// Null when no "SoundManager" object is in the scene.
    /// </summary>
    public static SoundManager GetInstance()
    {
        GameObject obj = GameObject.Find("SoundManager");
        if (obj != null)
        {
            return obj.GetComponent<SoundManager>();
        }
        return null;
    }

    /// <summary>
    /// 0 (mute) to 3 (full), as the option window's four buttons set it. Kept in the save store.
    /// </summary>
    public int Volume
    {
        get { return volume; }
        set
        {
            volume = value;
            ApplyVolume();
            PreviewLabs.PlayerPrefs.SetInt(KEY_VOLUME, volume);
            PreviewLabs.PlayerPrefs.Flush();
        }
    }

    void Awake()
    {
        audioSourceBGM = GetComponent<AudioSource>();
        audioSourceSE = GameObject.Find("GameManager").GetComponent<GameManager>().audioSource;
        Load();
        ApplyVolume();
    }

    void Load()
    {
        if (!PreviewLabs.PlayerPrefs.HasKey(KEY_VOLUME))
        {
            volume = UnityEngine.PlayerPrefs.GetInt(KEY_VOLUME, MaxVolume);
            PreviewLabs.PlayerPrefs.SetInt(KEY_VOLUME, volume);
        }
        else
        {
            volume = PreviewLabs.PlayerPrefs.GetInt(KEY_VOLUME, MaxVolume);
        }
    }

    float GetVolumeRate()
    {
        return (float)volume / MaxVolume;
    }

    void ApplyVolume()
    {
        audioSourceBGM.volume = GetVolumeRate();
        audioSourceSE.volume = GetVolumeRate();
    }

    public void PlaySE(SE se)
    {
        audioSourceSE.PlayOneShot(Resources.Load<AudioClip>("Sounds/SE/" + se));
    }

    /// <summary>
    /// The music already playing goes on unless isRestart; another one starts from its beginning.
    /// </summary>
    public void PlayBGM(BGM bgm, bool isRestart)
    {
        if (!isRestart && audioSourceBGM.isPlaying && currentBGM == bgm)
        {
            return;
        }
        StopFade();
        currentBGM = bgm;
        audioSourceBGM.clip = Resources.Load<AudioClip>("Sounds/BGM/" + bgm);
        audioSourceBGM.loop = true;
        audioSourceBGM.Play();
    }

    public void StopBGM()
    {
        StopFade();
        audioSourceBGM.Stop();
    }

    /// <summary>
    /// Plays the last music again from its beginning (after StopBGM or FadeOutBGM).
    /// </summary>
    public void RestartBGM()
    {
        PlayBGM(currentBGM, true);
    }

    /// <summary>
    /// Lowers the music to silence over the given seconds, then stops it.
    /// </summary>
    public void FadeOutBGM(float interval)
    {
        StopFade();
        fadeCoroutine = StartCoroutine(StartFadeOutBGM(interval));
    }

    IEnumerator StartFadeOutBGM(float interval)
    {
        float start = Time.time;
        while (Time.time - start < interval)
        {
            audioSourceBGM.volume = GetVolumeRate() * (1 - (Time.time - start) / interval);
            yield return null;
        }
        fadeCoroutine = null;
        StopBGM();
    }

    void StopFade()
    {
        if (fadeCoroutine != null)
        {
            StopCoroutine(fadeCoroutine);
            fadeCoroutine = null;
        }
        audioSourceBGM.volume = GetVolumeRate();
    }

    /// <summary>
    /// Calls back after the given seconds.
    /// </summary>
    public void WaitCallback(float interval, Action callback)
    {
        StartCoroutine(StartWaitCallback(interval, callback));
    }

    IEnumerator StartWaitCallback(float interval, Action callback)
    {
        yield return new WaitForSeconds(interval);
        callback();
    }
}
