/*
 * Works out each quest's state from three things: whether QuestManager has started tracking it, a
 * value stored under the prefix joined to ID, and the subclass's IsAchieved test. Setting State
 * stores the value and saves at once. For ACHIEVED only, it also passes the quest to
 * QuestManager's achieved handlers.
 */
using UnityEngine;

namespace PriveLio.Quest
{
    public enum STATE
    {
        WAITING,
        TRACKING,
        ACHIEVED,
        REWARDED
    }

    /// <summary>
    /// A quest is WAITING until QuestManager begins tracking it. Its state is kept in PlayerPrefs
    /// by ID; IsAchieved reads ACHIEVED until the quest is rewarded.
    /// </summary>
    public abstract class Quest
    {
        const string STATE_KEY_PREFIX = "QUEST_STATE";

        internal bool isTracking;

        public abstract string ID { get; }
        public abstract string Title { get; }
        public abstract string Description { get; }
        public abstract int GroupIndex { get; }
        public abstract int Index { get; }
        public abstract string RewardItemName { get; }
        public abstract int RewardCount { get; }

        protected abstract bool IsAchieved { get; }

        public abstract void BeginTracking();
        public abstract void EndTracking();

        public STATE State
        {
            get
            {
                if (!isTracking)
                {
                    return STATE.WAITING;
                }

                // A tracked quest with nothing stored yet counts as TRACKING.
                STATE kept = (STATE)PlayerPrefs.GetInt(STATE_KEY_PREFIX + ID, (int)STATE.TRACKING);
                // Only REWARDED keeps IsAchieved from overriding the stored state. The getter
                // never writes, so an ACHIEVED read here is not stored until State is set.
                if (kept != STATE.REWARDED && IsAchieved)
                {
                    return STATE.ACHIEVED;
                }
                return kept;
            }
            set
            {
                PlayerPrefs.SetInt(STATE_KEY_PREFIX + ID, (int)value);
                PlayerPrefs.Save();

                if (value == STATE.ACHIEVED)
                {
                    QuestManager.RunAchievedHandlers(this);
                }
            }
        }
    }
}
