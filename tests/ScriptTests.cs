/*
 * Unit tests drive each script on the stub engine and check what it leaves on the audio source,
 * the animator, the object and the console. EngineTest runs before every test: it resets the
 * engine's static scene, time and devices, sends console output to a StringWriter, and makes a
 * host object with an AudioSource. Each test adds scripts with AddComponent, which runs Awake, and
 * then runs Engine.Frame, which runs Start and Update. After that it calls public methods the way
 * buttons or the page would. Tests are not run in parallel because the scene, time, devices and
 * console are static and shared.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class EngineTest
{
    protected readonly StringWriter log = new StringWriter();
    protected readonly GameObject host;
    protected readonly AudioSource source;

    protected EngineTest()
    {
        // Without this, objects from earlier tests would stay in the static list and keep getting
        // Update calls. A device list that an earlier test emptied would also carry over.
        Engine.Reset();
        // Debug.Log writes to the console, so log.ToString() holds every message a script logged
        // during this test.
        System.Console.SetOut(log);
        host = new GameObject("Host");
        source = host.AddComponent<AudioSource>();
    }

    protected static AudioClip Clip(float value)
    {
        // The clip has 512 samples at 1000 Hz, which is 0.512 s, so the first five 0.1 s frames
        // all read inside it.
        AudioClip clip = AudioClip.Create("Clip", 512, 1, 1000, false);
        clip.SetData(Enumerable.Repeat(value, 512).ToArray(), 0);
        return clip;
    }
}

public class ScriptTests : EngineTest
{
    [Fact]
    public void TalkFollowsLoudness()
    {
        AudioCheck check = host.AddComponent<AudioCheck>();
        check.audioSource = source;
        check.animator = host.AddComponent<Animator>();
        source.clip = Clip(0.02f);
        source.Play();
        Engine.Frame();
        Assert.True(check.animator.GetBool("Talk"));
        // RMS 0.009 is under the threshold; the sum of its squares is not.
        source.clip = Clip(0.009f);
        // This frame runs at Time.time 0.1, so it reads from sample 100 (0.1 s × 1000 Hz), which
        // is still inside the new clip and all 0.009.
        Engine.Frame();
        Assert.False(check.animator.GetBool("Talk"));
    }

    [Fact]
    public void ButtonPlaysTheNamedStateAndNeedsAnAnimator()
    {
        ButtonAnim anim = host.AddComponent<ButtonAnim>();
        anim.animator = host.AddComponent<Animator>();
        anim.animationName = "Wave";
        // This ButtonAnim has no Animator assigned, and the test expects it to be disabled once
        // Start has run.
        ButtonAnim unassigned = host.AddComponent<ButtonAnim>();
        Engine.Frame();
        anim.PlayAnimation();
        Assert.Equal("Wave", anim.animator.state);
        Assert.False(unassigned.enabled);
    }

    [Fact]
    public void PitchChangesWhenDueStaysPositiveAndNeedsASource()
    {
        host.AddComponent<PitchRandom>().changeInterval = 1f;
        // Each frame's Update runs before time advances, at 0, 0.5 and 1.0. So pitch is set at 0,
        // is not yet due at 0.5, and changes at 1.0.
        Engine.Frame(0.5f);
        float first = source.pitch;
        Assert.InRange(first, 0.5f, 1.5f);
        Engine.Frame(0.5f);
        Assert.Equal(first, source.pitch);
        Engine.Frame(0.5f);
        Assert.NotEqual(first, source.pitch);

        GameObject low = new GameObject("Low");
        AudioSource lowSource = low.AddComponent<AudioSource>();
        PitchRandom pitch = low.AddComponent<PitchRandom>();
        // With a base of -1 and no range, the test expects the pitch to be held at the floor of
        // 0.01.
        pitch.basePitch = -1f;
        pitch.pitchRange = 0f;
        // This object has no AudioSource, so the test expects the script to disable itself.
        PitchRandom bare = new GameObject("Bare").AddComponent<PitchRandom>();
        Engine.Frame();
        Assert.Equal(0.01f, lowSource.pitch);
        Assert.False(bare.enabled);
    }

    [Fact]
    public void PlaysARandomClipOfTheChosenGroupOnly()
    {
        RandomSoundLists sounds = host.AddComponent<RandomSoundLists>();
        AudioClip step = Clip(0f), stomp = Clip(0f), bell = Clip(0f);
        sounds.soundGroups = new[]
        {
            new RandomSoundLists.SoundGroup { groupName = "Steps", soundClips = new[] { step, stomp } },
            new RandomSoundLists.SoundGroup { groupName = "Bells", soundClips = new[] { bell } },
            new RandomSoundLists.SoundGroup { groupName = "Empty", soundClips = new AudioClip[0] },
        };
        Engine.Frame();
        sounds.PlayRandomSoundByIndex(0);
        sounds.PlayRandomSoundByName("Bells");
        Assert.Contains(source.oneShots[0], new[] { step, stomp });
        Assert.Equal(bell, source.oneShots[1]);

        // Index -1 and index 3 are out of range, and index 2 is the Empty group. Together with the
        // unknown name Horns, none of these may add a one-shot, so the count stays 2.
        new[] { -1, 2, 3 }.ToList().ForEach(sounds.PlayRandomSoundByIndex);
        sounds.PlayRandomSoundByName("Empty");
        sounds.PlayRandomSoundByName("Horns");
        Assert.Equal(2, source.oneShots.Count);
    }

    [Fact]
    public void WebGLExclusiveHidesItsObject()
    {
        host.AddComponent<WebGLExclusive>();
        // No frame runs, so the object is hidden by Awake, which AddComponent calls while the
        // object is active.
        Assert.False(host.activeSelf);
    }
}

public class NewMicCodeTests : EngineTest
{
    private readonly NewMicCode mic;

    public NewMicCodeTests()
    {
        mic = host.AddComponent<NewMicCode>();
        // This is set before the frame so that Start sees it. At a sample rate of 10 the test
        // expects a 100-sample clip.
        mic.sampleRate = 10;
        Engine.Frame();
    }

    private float[] Played(int count)
    {
        float[] samples = new float[count];
        source.clip.GetData(samples, 0);
        return samples;
    }

    [Fact]
    public void StartPlaysTheMicrophoneLooping()
    {
        Assert.Equal("WebGlMicManager", host.name);
        Assert.Equal(100, source.clip.samples);
        Assert.True(source.loop && source.isPlaying && Microphone.IsRecording("Microphone"));
        Assert.Contains("Native Microphone started on: Microphone with 0.5s delay.", log.ToString());
    }

    [Fact]
    public void StartWithoutSourceOrDevice()
    {
        NewMicCode bare = new GameObject("Bare").AddComponent<NewMicCode>();
        // The devices are emptied after Bare is added but before the frame, so Deaf's Start finds
        // no device and leaves its clip null.
        Microphone.devices = new string[0];
        GameObject deaf = new GameObject("Deaf");
        deaf.AddComponent<AudioSource>();
        deaf.AddComponent<NewMicCode>();
        Engine.Frame();
        Assert.False(bare.enabled);
        Assert.Null(deaf.GetComponent<AudioSource>().clip);
    }

    [Fact]
    public void UserStartMicrophoneSaysItIsStarted()
    {
        mic.UserStartMicrophone();
        Assert.Contains("Microphone is already started", log.ToString());
    }

    [Fact]
    public void ChunkReachesTheClipTimesGainClamped()
    {
        // PutSamples returns the text address,count. The expected values below are each sample
        // doubled and clamped: 0.6 gives 1 and -0.2 gives -0.4, and the third sample stays 0.
        mic.OnAudioChunkReceived(WebPage.PutSamples(new[] { 0.6f, -0.2f }));
        Assert.Contains("Input Confirmed: 0.6.", log.ToString());
        Engine.Frame();
        Assert.Equal(new[] { 1f, -0.4f, 0f }, Played(3));
    }

    [Fact]
    public void ChunksWrapAroundTheBufferAndTheClip()
    {
        // The buffer holds 55 samples and the clip 100: the third chunk ends at the clip's start.
        foreach (float sample in new[] { 0.125f, 0.25f, 0.375f })
        {
            mic.OnAudioChunkReceived(WebPage.PutSamples(Enumerable.Repeat(sample, 40).ToArray()));
            Engine.Frame();
        }
        float[] played = Played(100);
        // The doubled chunks are 0.25, 0.5 and 0.75. They fill samples 0–39 and 40–79, and the
        // last fills 80–99 and then 0–19. That gives 0.75 at 0, 0.25 at 20, 0.5 at 40 and 0.75 at
        // 99.
        Assert.Equal(new[] { 0.75f, 0.25f, 0.5f, 0.75f }, new[] { played[0], played[20], played[40], played[99] });
    }

    [Fact]
    public void BadChunksChangeNothing()
    {
        // Only the first two payloads are expected to be logged as invalid, and none may change
        // the clip's first sample.
        new[] { "abc", "1,2,3", "0,1" }.ToList().ForEach(mic.OnAudioChunkReceived);
        Engine.Frame();
        Assert.Equal(2, log.ToString().Split("Received invalid payload").Length - 1);
        Assert.Equal(new float[1], Played(1));
    }

    [Fact]
    public void InterruptionMutesWhileTheClipPlays()
    {
        mic.SetInterruption(true);
        Assert.True(source.mute && source.isPlaying);
        mic.SetInterruption(false);
        Assert.False(source.mute);
    }

    [Fact]
    public void MicErrorStopsPlaybackAndDropsChunks()
    {
        mic.HandleMicError("denied");
        // This chunk arrives after the error, and the test expects it never to reach the clip.
        mic.OnAudioChunkReceived(WebPage.PutSamples(new[] { 0.5f }));
        Engine.Frame();
        Assert.Contains("WebGL Mic Error: denied", log.ToString());
        Assert.False(source.isPlaying || Microphone.IsRecording("Microphone"));
        Assert.Equal(new float[1], Played(1));
    }

    [Fact]
    public void DestroyEndsTheMicrophone()
    {
        // Destroy calls OnDestroy on each of the host's components, which is where the microphone
        // is expected to end.
        Object.Destroy(host);
        Assert.False(Microphone.IsRecording("Microphone"));
    }
}
