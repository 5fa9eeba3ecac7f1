using System;
using System.Globalization;

/// <summary>
/// The master music and effects volumes, kept in the persistent settings between sessions.
/// </summary>
internal sealed class MasterVolumeController
{
    const string MUSIC_KEY = "MasterMusicVolume";
    const string AFX_KEY = "MasterAFXVolume";

    public event Action<float, float> OnChangeMasterVolumes = delegate { };

    float _musicVolume = 1f;
    float _afxVolume = 1f;
    bool _loaded;
    bool _saved;

    public bool GetMasterVolumesSaved()
    {
        Load();
        return _saved;
    }

    public float GetMusicVolume()
    {
        Load();
        return _musicVolume;
    }

    public float GetAFXVolume()
    {
        Load();
        return _afxVolume;
    }

    public void ChangeMasterVolumes(float musicVolume, float afxVolume)
    {
        _loaded = true;
        _musicVolume = musicVolume;
        _afxVolume = afxVolume;
        OnChangeMasterVolumes(musicVolume, afxVolume);
    }

    public void SaveMasterVolumes()
    {
        PersistentSettings.SetString(MUSIC_KEY, _musicVolume.ToString(CultureInfo.InvariantCulture));
        PersistentSettings.SetString(AFX_KEY, _afxVolume.ToString(CultureInfo.InvariantCulture));
        PersistentSettings.Save();
        _saved = true;
    }

    void Load()
    {
        if (_loaded)
            return;
        _loaded = true;

        string music = PersistentSettings.GetString(MUSIC_KEY, null);
        string afx = PersistentSettings.GetString(AFX_KEY, null);
        if (music != null && afx != null)
        {
            _musicVolume = float.Parse(music, CultureInfo.InvariantCulture);
            _afxVolume = float.Parse(afx, CultureInfo.InvariantCulture);
            _saved = true;
        }
    }
}
