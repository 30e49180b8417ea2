/*
 * Cycles the gates among the child Fence components. The loop opens a random closed gate, waits
 * the open duration, closes a random open gate, waits the alert duration, and repeats. A second
 * coroutine raises the difficulty every interval: it lengthens the open phase by ten percent and
 * shortens the alert phase by ten percent. Once the open phase reaches one and a half times its
 * base, both durations reset and the music switches to hard. From then on each phase opens and
 * closes two gates instead of one.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using calnoto.Scripts.Utility;
using UnityEngine.UI;

public class FenceManager : Singleton<FenceManager>
{
    [SerializeField] private float _openGateDuration = 7.5f;
    [SerializeField] private float _alertModeDuration = 2.5f;
    [SerializeField] private float _raiseDifficultyTime = 60.0f;
    private bool _isHardCore;
    private float _currentOpenGateDuration;
    private float _currentAlertModeDuration;
    private Fence[] _fences;


    void Start()
    {
        // The current durations start at the configured values and are the ones the gate loop
        // actually waits on.
        _currentOpenGateDuration = _openGateDuration;
        _currentAlertModeDuration = _alertModeDuration;
        _fences = GetComponentsInChildren<Fence>();

        StartCoroutine(GateRoutine());
        StartCoroutine(RaiseDifficulty());
    }

    public IEnumerator RaiseDifficulty()
    {
        while(true)
        {
            yield return new WaitForSeconds(_raiseDifficultyTime);
            
            _currentOpenGateDuration *= 1.1f;
            _currentAlertModeDuration *= 0.9f;
            
            // Compounding by 1.1 first passes 1.5 on the fifth raise (1.1^5 ≈ 1.61), so with the
            // 60 second default this happens after about five minutes. The flag makes the reset
            // happen once; afterwards both durations keep changing by ten percent per interval
            // with no bound.
            if (_currentOpenGateDuration >= _openGateDuration*1.5f && !_isHardCore)
            {
                _currentOpenGateDuration = _openGateDuration;
                _currentAlertModeDuration = _alertModeDuration;
                MusicManager.Instance.Hard();
                _isHardCore = true;
            }
        }
    }

    IEnumerator GateRoutine()
    {
        while (true)
        {
            Fence closedGate = GetGateWithIsOpen(false);

            if (closedGate)
                closedGate.Open();

            if (_isHardCore)
            {
                // Searched after the first gate has opened, so a different gate is chosen; if none
                // is still closed, nothing more opens.
                Fence hardClosedGate = GetGateWithIsOpen(false);

                if (hardClosedGate)
                    hardClosedGate.Open();
            }

            yield return new WaitForSeconds(_currentOpenGateDuration);

            Fence openGate = GetGateWithIsOpen(true);

            if (openGate)
                openGate.Close();

            if (_isHardCore)
            {
                Fence hardOpenGate = GetGateWithIsOpen(true);

                if (hardOpenGate)
                    hardOpenGate.Close();
            }

            yield return new WaitForSeconds(_currentAlertModeDuration);
        }
    }

    Fence GetGateWithIsOpen(bool value)
    {
        // Keeps only gates in the wanted state and returns one at random, or null when there are
        // none.
        List<Fence> gates = _fences.Where(gate => gate.IsOpen == value).ToList();

        if (gates.Count <= 0)
            return null;

        int randomIndex = Random.Range(0, gates.Count);

        return gates[randomIndex];
    }
}
