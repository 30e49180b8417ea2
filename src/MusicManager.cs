using calnoto.Scripts.Utility;
using UnityEngine;

/// <summary>
/// The music only steps up: a cue at or below the one playing leaves it as it is.
/// </summary>
public class MusicManager : Singleton<MusicManager>
{
    [SerializeField] private rock_free_master _music;
    private int _level;

    public void Medium()
    {
        if (_level >= 1)
            return;
        _level = 1;
        _music.Med_OnClick();
    }

    public void Hard()
    {
        if (_level >= 2)
            return;
        _level = 2;
        _music.Forte_OnClick();
    }
}
