/*
 * A singleton component with no members beyond those of its base class.
 */
using UnityEngine;
using calnoto.Scripts.Utility;
using TMPro;

public class CanvasManager : Singleton<CanvasManager>
{
}
