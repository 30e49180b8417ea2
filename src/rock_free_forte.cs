/*
 * Calls the master script's Forte_OnClick whenever any collider enters this trigger.
 */
using UnityEngine;

public class rock_free_forte : MonoBehaviour
{
    public rock_free_master rock_free_master_script;
    
    private void OnTriggerEnter(Collider collider)
    {
        rock_free_master_script.Forte_OnClick();
    }
}
