/*
 * Plays the "study_point_fade" animation each time this object is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class pPoint : MonoBehaviour
{
    public Animator aPoint;

    void OnEnable()
    {
        aPoint.Play("study_point_fade");
    }
}
