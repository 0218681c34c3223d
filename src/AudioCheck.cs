/*
 * Sets the animator's Talk bool each frame from whether the AudioSource's output is louder than
 * threshold.
 */
using UnityEngine;

public class AudioCheck : MonoBehaviour
{
    public AudioSource audioSource;
    public Animator animator;
    public float threshold = 0.01f;

    void Update()
    {
        float[] samples = new float[256];
        audioSource.GetOutputData(samples, 0);

        float sum = 0;
        foreach (var sample in samples)
        {
            sum += sample * sample;
        }

        // This is the root mean square of 256 samples from channel 0, so a steady 0.02 signal
        // gives 0.02, above the default 0.01.
        float rmsValue = Mathf.Sqrt(sum / samples.Length);

        if (rmsValue > threshold)
        {
           animator.SetBool("Talk",true);
        }
        else
        {
           animator.SetBool("Talk",false);
        }
    }
}
