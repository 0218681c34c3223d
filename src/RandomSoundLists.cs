/*
 * Plays one clip picked at random from a numbered or named group through a single AudioSource.
 * PlayOneShot lets the clip overlap whatever the source is already playing.
 */
using System;
using UnityEngine;

public class RandomSoundLists : MonoBehaviour
{
    [Serializable]
    public class SoundGroup
    {
        public string groupName;
        public AudioClip[] soundClips;
    }
    public AudioSource audioSource;
    public SoundGroup[] soundGroups; 
    
    private void Start()
    {
        // Falls back to an AudioSource on the same GameObject, and does not disable itself when
        // none is found.
        if (audioSource == null)
        {
            audioSource = GetComponent<AudioSource>();
        }
    }
    public void PlayRandomSoundByIndex(int groupIndex)
    {
        // Out-of-range indices such as -1 or soundGroups.Length are ignored, and an empty group
        // likewise plays nothing.
        if (groupIndex < 0 || groupIndex >= soundGroups.Length) return;
        SoundGroup targetGroup = soundGroups[groupIndex];

        if (targetGroup.soundClips.Length == 0) return;
        // The int overload excludes the upper bound, so with 3 clips the index is 0, 1 or 2.
        int randomClipIndex = UnityEngine.Random.Range(0, targetGroup.soundClips.Length);
        AudioClip soundToPlay = targetGroup.soundClips[randomClipIndex];
        audioSource.PlayOneShot(soundToPlay);
    }

    public void PlayRandomSoundByName(string groupName)
    {
        // The first group whose name matches exactly is used; later groups with the same name are
        // never reached, and no match plays nothing.
        foreach (var group in soundGroups)
        {
            if (group.groupName == groupName)
            {
                if (group.soundClips.Length == 0) return;
                int randomClipIndex = UnityEngine.Random.Range(0, group.soundClips.Length);
                AudioClip soundToPlay = group.soundClips[randomClipIndex];
                audioSource.PlayOneShot(soundToPlay);
                return;
            }
        }
    }
}
