/*
 * Passes one of two links to Application.OpenURL: a mail link to a fixed feedback address with a
 * fixed subject, or the privacy policy page.
 */
using System;
using UnityEngine;

namespace BMCommon
{
    public static class Share
    {
        private const string FEEDBACK_MAIL = "support@example.com";
        private const string FEEDBACK_SUBJECT = "Block Puzzle Feedback";
        private const string PRIVACY_POLICY_URL = "https://example.com/privacy";

        public static void SendFeedback()
        {
            // The subject is percent-escaped so its spaces survive in the mailto link.
            Application.OpenURL(string.Format("mailto:{0}?subject={1}", FEEDBACK_MAIL, Uri.EscapeDataString(FEEDBACK_SUBJECT)));
        }

        public static void ShowPrivacyPolicyNotice()
        {
            Application.OpenURL(PRIVACY_POLICY_URL);
        }
    }
}
