/*
 * Exposes the Helpshift support calls (install, login, conversations, FAQs, metadata, breadcrumbs
 * and notification handling) as methods whose bodies are empty, so no call changes any state. The
 * only method that returns a value, getNotificationCount, always answers 0. The class has no
 * fields, so any instance behaves the same and no call order is required.
 */
using System;
using System.Collections.Generic;

namespace Helpshift
{
    public class HelpshiftAndroid
    {
        public HelpshiftAndroid()
        {
        }

        public void install()
        {
        }

        public void registerSessionDelegates()
        {
        }

        public void registerForPushWithGcmId(string s)
        {
        }

        /// <summary>
        /// The configMap is accepted but never read, so the two install overloads with apiKey
        /// behave identically.
        /// </summary>
        public void install(string apiKey, string domain, string appId, Dictionary<string, string> configMap)
        {
        }

        public void install(string apiKey, string domain, string appId)
        {

        }

        /// <summary>
        /// isRemote is ignored, so remote and local counts are both reported as zero.
        /// </summary>
        public int getNotificationCount(bool isRemote)
        {
            return 0;
        }

        public void setNameAndEmail(string userName, string email)
        {
        }

        public void setUserIdentifier(string identifier)
        {
        }

        public void login(string identifier, string name, string email)
        {
        }

        public void logout()
        {
        }

        public void registerDeviceToken(string deviceToken)
        {
        }

        public void leaveBreadCrumb(string breadCrumb)
        {
        }

        public void clearBreadCrumbs()
        {
        }

        /// <summary>
        /// This overload, like every FAQ and conversation call that takes a configMap, ignores the
        /// map, so its contents have no effect.
        /// </summary>
        public void showConversation(Dictionary<string, System.Object> configMap)
        {
        }

        public void showConversation()
        {
        }

        public void showConversationWithMeta(Dictionary<string, System.Object> configMap)
        {
        }

        public void showFAQs()
        {
        }

        public void showFAQs(Dictionary<string, System.Object> configMap)
        {
        }

        public void showFAQsWithMeta(Dictionary<string, System.Object> configMap)
        {
        }

        public void showFAQSection(String sectionPublishId)
        {
        }

        public void showFAQSection(String sectionPublishId, Dictionary<string, System.Object> configMap)
        {
        }

        public void showFAQSectionWithMeta(String sectionPublishId, Dictionary<string, System.Object> configMap)
        {
        }

        public void showSingleFAQ(String questionPublishId)
        {
        }

        public void showSingleFAQ(String questionPublishId, Dictionary<string, System.Object> configMap)
        {
        }

        public void showSingleFAQWithMeta(String questionPublishId, Dictionary<string, System.Object> configMap)
        {
        }

        public void updateMetaData(Dictionary<string, System.Object> metaData)
        {
        }

        public void handlePushNotification(String issueId)
        {
        }

        public void handleLocalNotification(String issueId)
        {
        }

        public void pauseDisplayOfInAppNotification(bool pauseInApp)
        {
        }

        public void showAlertToRateAppWithURL(String url)
        {
        }

        public void registerForRemoteNotifications()
        {
        }

        public void registerForLocalNotifications()
        {
        }

        public void registerHelpshiftDeepLinking()
        {
        }
    }
}
