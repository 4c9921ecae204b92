/*
 * Plays the "study_character_up_fall" animation each time this object is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class pAnimaUp : MonoBehaviour
{
    public Animator aAnimaUp;

    void OnEnable()
    {
        aAnimaUp.Play("study_character_up_fall");
    }
}
