/*
 * Plays the "study_character_fall" animation each time this object is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class pAnima : MonoBehaviour
{
    public Animator aAnima;

    void OnEnable()
    {
        aAnima.Play("study_character_fall");
    }
}
