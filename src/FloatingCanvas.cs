/*
 * Writes the given string into the first TextMeshPro UI text found on this object or its children.
 */
using TMPro;
using UnityEngine;

public class FloatingCanvas : MonoBehaviour {
    public void SetText(string text)
    {
        TextMeshProUGUI textMesh = GetComponentInChildren<TextMeshProUGUI>();
        textMesh.text = text;
    }
}
