/*
 * Starts the animation offset seconds in and runs it at the class speed factor divided by three.
 */
using UnityEngine;

public class AnimationSkip : MonoBehaviour
{
    public float offset;

    void Start()
    {
        Animator anim = GetComponent<Animator>();
        anim.Update(offset);
        anim.speed = GameController.GetClassSpeedFactor() / 3f;
    }
}
