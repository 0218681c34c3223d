/*
 * Plays a named Animator state on request, such as from a button, and Start disables the component
 * when no Animator is assigned.
 */
using UnityEngine;

public class ButtonAnim : MonoBehaviour
{
    public Animator animator;
    public string animationName = "YourAnimationName";

    
    void Start()
    {
        if (animator == null)
        {
            Debug.LogError("Animator component not assigned.");
            enabled = false;
            return;
        }
    }

    void Update()
    {

    }
    public void PlayAnimation()
    {
        animator.Play(animationName);
    }
}
