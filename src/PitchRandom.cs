/*
 * Keeps an AudioSource's pitch wandering: Start sets one random pitch, then Update sets a new one
 * whenever changeInterval seconds have passed since the last change.
 */
using UnityEngine;

public class PitchRandom : MonoBehaviour
{
    [Header("Pitch Settings")]
    [Tooltip("The AudioSource whose pitch will be changed.")]
    public AudioSource audioSource;

    [Tooltip("The base pitch value.")]
    public float basePitch = 1.0f;

    [Tooltip("The maximum amount the pitch can deviate from the basePitch (e.g., 0.5 means 0.5 up and 0.5 down).")]
    public float pitchRange = 0.5f;

    [Header("Speed Settings")]
    [Tooltip("How frequently the pitch changes, in seconds. Lower value = faster changes.")]
    public float changeInterval = 0.1f;

    private float nextChangeTime;

    void Start()
    {
        if (audioSource == null)
        {
            audioSource = GetComponent<AudioSource>();
            if (audioSource == null)
            {
                Debug.LogError("AudioSource component is missing for pitch shifting!");
                enabled = false;
                return;
            }
        }

        ApplyRandomPitch();
    }

    void Update()
    {
        // nextChangeTime starts at 0, so the first Update also replaces the pitch set in Start.
        if (Time.time >= nextChangeTime)
        {
            ApplyRandomPitch();
            nextChangeTime = Time.time + changeInterval;
        }
    }

    private void ApplyRandomPitch()
    {
        // The float overload can return either bound, so with the defaults the pitch lands between
        // 0.5 and 1.5.
        float randomOffset = Random.Range(-pitchRange, pitchRange);
        float newPitch = basePitch + randomOffset;
        // A pitchRange at least as large as basePitch can give zero or less, and those results are
        // replaced by 0.01 so the pitch stays positive.
        if (newPitch <= 0)
        {
            newPitch = 0.01f;
        }

        audioSource.pitch = newPitch;
    }
}
