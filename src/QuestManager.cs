using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PriveLio.Quest
{
    public static class QuestManager
    {
        public delegate IEnumerator AchievedQuestHandler(Quest quest);

        /// <summary>
        /// Each handler runs as a coroutine on the behaviour that owns it when a quest becomes
        /// ACHIEVED.
        /// </summary>
        public static event AchievedQuestHandler OnAchievedQuest;

        public static List<Quest> Quests = new List<Quest>();

        /// <summary>
        /// Registers every quest class of the game and begins tracking each; quests registered
        /// before are ended first.
        /// </summary>
        public static void Init()
        {
            foreach (Quest quest in Quests)
            {
                quest.EndTracking();
            }

            Quests = new List<Quest>();
            foreach (Type type in typeof(Quest).Assembly.GetTypes())
            {
                if (type.IsSubclassOf(typeof(Quest)) && !type.IsAbstract)
                {
                    Quests.Add((Quest)Activator.CreateInstance(type));
                }
            }

            foreach (Quest quest in Quests)
            {
                quest.isTracking = true;
                quest.BeginTracking();
            }
        }

        internal static void RunAchievedHandlers(Quest quest)
        {
            if (OnAchievedQuest == null)
            {
                return;
            }

            foreach (AchievedQuestHandler handler in OnAchievedQuest.GetInvocationList())
            {
                MonoBehaviour owner = handler.Target as MonoBehaviour;
                // Owners are never unsubscribed, so those destroyed since are dropped here.
                if (owner == null)
                {
                    OnAchievedQuest -= handler;
                    continue;
                }
                if (owner.gameObject.activeInHierarchy)
                {
                    owner.StartCoroutine(handler(quest));
                }
            }
        }
    }
}
