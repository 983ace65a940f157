// A plain stand-in for the engine's audio mixer (no Unity here): named snapshots, and the one in force.
using System.Linq;

namespace UnityEngine.Audio
{
    public class AudioMixerSnapshot : Object
    {
        public AudioMixer audioMixer { get; internal set; }
        public void TransitionTo(float timeToReach) => audioMixer.current = this;
    }

    public class AudioMixer : Object
    {
        readonly AudioMixerSnapshot[] snapshots;
        public AudioMixer(params string[] snapshotNames)
        {
            snapshots = snapshotNames.Select(n => new AudioMixerSnapshot { name = n, audioMixer = this }).ToArray();
        }
        /// <summary>The snapshot in force.</summary>
        public AudioMixerSnapshot current { get; internal set; }
        public AudioMixerSnapshot FindSnapshot(string name) => snapshots.FirstOrDefault(s => s.name == name);
        public void TransitionToSnapshots(AudioMixerSnapshot[] snapshots, float[] weights, float timeToReach)
        {
            int best = 0;
            for (int i = 1; i < weights.Length; i++) if (weights[i] > weights[best]) best = i;
            current = snapshots[best];
        }
    }
}
