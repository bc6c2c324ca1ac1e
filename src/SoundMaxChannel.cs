/*
 * On Start, passes each inspector-set clip name and channel limit to BMSoundHelper.
 */
using UnityEngine;

public class SoundMaxChannel : SingletonMonoBehaviour<SoundMaxChannel> {
    [System.Serializable]
    public class SoundChannel {
        public string soundName = "aaaa";
        public int maxChannel = 999;

        public SoundChannel(string _soundName, int _maxChannel) {
            soundName = _soundName;
            maxChannel = _maxChannel;
        }
    }

    public SoundChannel[] sounds;

    void Start() {
        for (int i = 0; i < sounds.Length; i++) {
            // Negative limits are skipped, while zero is still applied as a limit.
            if (sounds[i].maxChannel >= 0) {
                BMSoundHelper.SetMaxChannelForClip(sounds[i].soundName, sounds[i].maxChannel);
            }
        }
    }
}
