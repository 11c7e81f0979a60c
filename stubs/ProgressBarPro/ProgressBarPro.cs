// Stand-in for Progress Bar Pro's ProgressBarPro component, written for this game's calls.
using UnityEngine;

public class ProgressBarPro : MonoBehaviour
{
    // The bar's fill, 0 (empty) to 1 (full).
    public float Value { get; set; }

    // Shows value out of max; this stand-in has no drawing, so animate changes nothing.
    public void SetValue(float value, float max, bool animate = false)
    {
        Value = max == 0 ? 0 : value / max;
    }
}
