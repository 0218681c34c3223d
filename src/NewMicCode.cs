/*
 * Plays microphone input back through an AudioSource after a delay. Start sizes a ring buffer,
 * opens the first microphone into a looping clip and starts playback delayInSeconds late.
 * OnAudioChunkReceived copies float samples from a memory address into the ring at writePosition.
 * Each Update drains everything between readPosition and writePosition, scales and clamps it, and
 * writes it into the clip after the previous frame's write.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class NewMicCode : MonoBehaviour
{
    [Header("Audio Components")]
    public AudioSource audioSource; 

    [Header("Delay Settings")]
    public float delayInSeconds = 0.5f; 
    public int sampleRate = 48000; 

    [Header("Audibility Settings")]
    public float outputGain = 2.0f;

    [Header("Interruption Control")]
    public bool isInterrupted = false;

    private AudioClip micPlaybackClip; 
    private float[] pcmDataBuffer; 
    private int writePosition; 
    private int readPosition; 
    private int clipWritePosition;
    private int bufferSizeSamples;
    private bool isRecording = false; 
    private string micDeviceName;
     /// <summary>
     /// The fixed object name is set in Awake, so it is in place before any Start runs.
     /// </summary>
     void Awake()
    {
        gameObject.name = "WebGlMicManager";
    }
    void Start()
    {
        if (audioSource == null)
        {
            audioSource = GetComponent<AudioSource>();
            if (audioSource == null)
            {
                Debug.LogError("AudioSource component is missing! Please attach one.");
                enabled = false;
                return;
            }
        }

        int safetyMarginSeconds = 5;
        // Ring capacity is the delay plus five seconds of samples: with the defaults, 24000 +
        // 240000 = 264000 floats.
        bufferSizeSamples = Mathf.CeilToInt(delayInSeconds * sampleRate) + (safetyMarginSeconds * sampleRate);
        pcmDataBuffer = new float[bufferSizeSamples];
        writePosition = 0; 
        readPosition = 0;

        // Only the first listed device is used. Without one, isRecording stays false, so Update
        // and incoming chunks do nothing.
        if (Microphone.devices.Length > 0)
        {
            micDeviceName = Microphone.devices[0];
        }
        else
        {
            Debug.LogError("No microphone device found!");
            return;
        }
        
        // The looping clip lasts the whole seconds of the delay plus ten, so with the defaults it
        // holds 10 seconds, or 480000 samples per channel.
        micPlaybackClip = Microphone.Start(micDeviceName, true, (int)delayInSeconds + 10, sampleRate);
        audioSource.clip = micPlaybackClip;
        audioSource.loop = true;
        isRecording = true;
        
        // Playback starts delayInSeconds after recording begins.
        audioSource.PlayDelayed(delayInSeconds);
        
        Debug.Log($"Native Microphone started on: {micDeviceName} with {delayInSeconds}s delay.");
    }
    public void UserStartMicrophone()
    {
        Debug.Log("Microphone is already started on this native platform.");
    }
    void Update()
    {
        if (!isRecording) return;
        // The samples received since the last frame go into the clip where the last frame stopped,
        // in two segments where they cross the clip's end.
        int received = (writePosition - readPosition + bufferSizeSamples) % bufferSizeSamples;
        // With 264000 slots, writePosition 100 and readPosition 263950 give 150 received. If
        // clipWritePosition is 479900 in a 480000-sample clip, 100 go at 479900 and 50 at 0, and
        // clipWritePosition becomes 50.
        int firstSegment = Mathf.Min(received, micPlaybackClip.samples - clipWritePosition);
        ProcessAndWriteSegment(firstSegment, clipWritePosition);
        ProcessAndWriteSegment(received - firstSegment, 0);
        clipWritePosition = (clipWritePosition + received) % micPlaybackClip.samples;
    }
    private void ProcessAndWriteSegment(int segmentSize, int clipOffset)
    {
        // Empty segments write nothing, such as the second one when the write does not cross the
        // clip's end.
        if (segmentSize <= 0) return;
        
        float[] outputChunk = new float[segmentSize];
            
        // Each call consumes segmentSize samples from readPosition, so the second call in Update
        // continues where the first stopped.
        for (int i = 0; i < segmentSize; i++)
        {
            float rawSample = pcmDataBuffer[readPosition];
                
            // Gain comes first, then the clamp: with gain 2, a 0.6 sample becomes 1.2 and is
            // clipped to 1.0.
            outputChunk[i] = Mathf.Clamp(rawSample * outputGain, -1.0f, 1.0f); 
                
            readPosition = (readPosition + 1) % bufferSizeSamples;
        }
            
        micPlaybackClip.SetData(outputChunk, clipOffset);
    }

    /// <summary>
    /// The payload is two decimal integers, pointer then length, naming an address and a count of
    /// floats that Marshal.Copy reads from process memory.
    /// </summary>
    public void OnAudioChunkReceived(string payload)
    {
        string[] parts = payload.Split(',');
        if (parts.Length != 2 || !int.TryParse(parts[0], out int pcmPointer) || !int.TryParse(parts[1], out int pcmLength)) 
        {
            Debug.LogError($"WebGL Mic Error: Received invalid payload from JavaScript. Payload: {payload}");
            return;
        }
        // A zero pointer or length, a missing buffer, or a recording that is not running drops the
        // chunk without logging.
        if (pcmDataBuffer == null || pcmPointer == 0 || pcmLength == 0 || !isRecording) 
        {
            return;
        }
        
        float[] chunk = new float[pcmLength];
        
        Marshal.Copy(new System.IntPtr(pcmPointer), chunk, 0, pcmLength);

        float maxSampleValue = 0f; 

        for (int i = 0; i < chunk.Length; i++)
        {
            float sample = chunk[i];
            pcmDataBuffer[writePosition] = sample;

            // Each sample advances writePosition, which wraps to 0 at the ring's end.
            writePosition = (writePosition + 1) % bufferSizeSamples;

            if (Mathf.Abs(sample) > maxSampleValue)
            {
                maxSampleValue = Mathf.Abs(sample);
            }
        }
        // Logs the chunk's peak absolute sample only when it exceeds 0.005.
        if (maxSampleValue > 0.005f) 
        {
            Debug.Log($"Input Confirmed: {maxSampleValue}.");
        }
    }

    /// <summary>
    /// Only playback is muted; recording and the ring keep running.
    /// </summary>
    public void SetInterruption(bool interrupted)
    {
        isInterrupted = interrupted;
        if (audioSource != null)
        {
            audioSource.mute = isInterrupted;
        }
    }
    
    void OnDestroy()
    {
        // The microphone is ended only when Start actually began recording; otherwise
        // micDeviceName may be unset.
        if (isRecording)
        {
            Microphone.End(micDeviceName);
            isRecording = false;
        }
    }

    public void HandleMicError(string errorMessage)
    {
        Debug.LogError("WebGL Mic Error: " + errorMessage);
        
        if (audioSource != null && audioSource.isPlaying)
        {
            audioSource.Stop();
        }
        // The microphone ends here, and later chunks are dropped.
        if (isRecording) Microphone.End(micDeviceName);
        isRecording = false;
    }
}
