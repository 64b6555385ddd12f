/*
 * Checks a UI toggle against an expected state, tints a label yellow on a mismatch or light grey
 * on a match, and returns whether they agree.
 */
using UnityEngine;
using UnityEngine.UI;

public class TestScript : MonoBehaviour
{
    public Toggle Check;
    public bool TargetCheck;

    public Text Label;

    void Start()
    {
        // Starts unticked, so a true TargetCheck fails until the user ticks the toggle.
        Check.isOn = false;
        Label.color = new Color(241.0f / 255.0f, 241.0f / 255.0f, 241.0f / 255.0f);
    }
    
    public bool CheckTest()
    {
        if (TargetCheck != Check.isOn) {
            Label.color = new Color(1.0f, 1.0f, 0.0f);
        }
        else {
            Label.color = new Color(241.0f / 255.0f, 241.0f / 255.0f, 241.0f / 255.0f);
        }

        return TargetCheck == Check.isOn;
    }
}
