// Plays the engine's part: builds the objects, adds the scripts, runs frames, calls what buttons
// and the page would call, and prints what comes back.
using System;
using System.Linq;
using UnityEngine;

GameObject avatar = new GameObject("Avatar");
AudioSource voice = avatar.AddComponent<AudioSource>();
AudioCheck check = avatar.AddComponent<AudioCheck>();
ButtonAnim button = avatar.AddComponent<ButtonAnim>();
check.audioSource = voice;
// The chained assignment gives AudioCheck and ButtonAnim one shared Animator, so the Talk flag and
// the clicked state below are both read from it.
check.animator = button.animator = avatar.AddComponent<Animator>();
button.animationName = "Wave";
// 4800 samples at 48000 Hz make 0.1 s, one frame's length. Each sample is 0.02, which the tests
// show is loud enough to set Talk.
voice.clip = AudioClip.Create("Voice", 4800, 1, 48000, false);
voice.clip.SetData(Enumerable.Repeat(0.02f, 4800).ToArray(), 0);
voice.Play();

GameObject mixer = new GameObject("Mixer");
AudioSource sounds = mixer.AddComponent<AudioSource>();
mixer.AddComponent<PitchRandom>();
RandomSoundLists lists = mixer.AddComponent<RandomSoundLists>();
lists.soundGroups = new[]
{
    new RandomSoundLists.SoundGroup { groupName = "Steps", soundClips = new[] { Clip("Step"), Clip("Stomp") } },
    new RandomSoundLists.SoundGroup { groupName = "Bells", soundClips = new[] { Clip("Bell") } },
};
GameObject webOnly = new GameObject("WebOnly");
// Adding this hides WebOnly at once, so it prints as inactive and its script never gets Start or
// Update.
webOnly.AddComponent<WebGLExclusive>();

GameObject micObject = new GameObject("Mic");
AudioSource micSource = micObject.AddComponent<AudioSource>();
NewMicCode mic = micObject.AddComponent<NewMicCode>();
GameObject failingMicObject = new GameObject("FailingMic");
AudioSource failingSource = failingMicObject.AddComponent<AudioSource>();
NewMicCode failingMic = failingMicObject.AddComponent<NewMicCode>();

// Start and then Update run for every enabled script at Time.time 0, so the voice is read from its
// first sample. Time then moves to 0.1 s.
Engine.Frame();
Console.WriteLine($"Talk while the voice plays: {check.animator.GetBool("Talk")}");
voice.Stop();
Engine.Frame();
Console.WriteLine($"Talk once it stops: {check.animator.GetBool("Talk")}");
button.PlayAnimation();
Console.WriteLine($"Animator state after the click: {button.animator.state}");
// The tests expect Start to rename this object to WebGlMicManager, so that name prints here rather
// than Mic.
Console.WriteLine($"Microphone object: {micObject.name}, its clip: {micSource.clip.samples} samples");

mic.UserStartMicrophone();
// The payload is the text address,count. The tests expect samples to be doubled and clamped, so
// after the frame this prints 1, -0.4.
mic.OnAudioChunkReceived(WebPage.PutSamples(new[] { 0.6f, -0.2f }));
Engine.Frame();
float[] played = new float[2];
micSource.clip.GetData(played, 0);
Console.WriteLine($"Chunk 0.6, -0.2 in the playback clip: {string.Join(", ", played)}");
mic.SetInterruption(true);
Console.WriteLine($"Interrupted: muted {micSource.mute}, playing {micSource.isPlaying}");
mic.SetInterruption(false);
Console.WriteLine($"Resumed: muted {micSource.mute}");
// Both microphone scripts use the one device name, and the stub keys recording by name, so ending
// it here ends it for both.
failingMic.HandleMicError("Permission denied");
Console.WriteLine($"After the error: playing {failingSource.isPlaying}");

for (int frame = 1; frame <= 3; frame++)
{
    Engine.Frame();
    Console.WriteLine($"Pitch after {frame} more frames: {sounds.pitch:0.000}");
}
// Steps gives Step or Stomp at random, while Bells has one clip and so always gives Bell.
lists.PlayRandomSoundByIndex(0);
lists.PlayRandomSoundByName("Bells");
Console.WriteLine($"One-shots: {string.Join(", ", sounds.oneShots.Select(clip => clip.name))}");
Console.WriteLine($"WebOnly active: {webOnly.activeSelf}");
UnityEngine.Object.Destroy(micObject);
Console.WriteLine($"Recording after the microphone's object is destroyed: {Microphone.IsRecording("Microphone")}");

AudioClip Clip(string name) => AudioClip.Create(name, 4800, 1, 48000, false);
