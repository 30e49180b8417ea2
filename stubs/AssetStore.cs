// Stand-ins for the two asset-store scripts that the game uses: the music player (rock_free_master)
// and the muzzle light effect (WFX_LightFlicker). Written from their callers in src/.
using UnityEngine;

// Switches the music between its four cues; keeps the cue that plays and logs each switch.
public class rock_free_master : MonoBehaviour
{
    public string Cue { get; private set; } = "Stop";

    public void Soft_OnClick() => Play("Soft");
    public void Med_OnClick() => Play("Med");
    public void Forte_OnClick() => Play("Forte");
    public void Stop_OnClick() => Play("Stop");

    private void Play(string cue)
    {
        Cue = cue;
        Debug.Log("Music: " + cue);
    }
}

// A flickering light; there is nothing to light here, so it only holds the switch.
public class WFX_LightFlicker : MonoBehaviour
{
}
