// Stands in for the Helpshift support SDK (Helpshift.HelpshiftSdk): it keeps what the game sets
// (install keys, language, name, user id, meta data) and opens no support screen; nothing leaves this machine.
using System.Collections.Generic;

namespace Helpshift
{
    public class HelpshiftSdk
    {
        static HelpshiftSdk _instance;

        internal string ApiKey;
        internal string Domain;
        internal string AppId;
        internal Dictionary<string, object> InstallConfig;
        internal string Language;
        internal string UserName;
        internal string UserEmail;
        internal string UserIdentifier;
        internal bool Installed;
        internal Dictionary<string, object> MetaData;

        HelpshiftSdk()
        {
        }

        public static HelpshiftSdk getInstance()
        {
            return _instance ?? (_instance = new HelpshiftSdk());
        }

        public void install(string apiKey, string domainName, string appId, Dictionary<string, object> config)
        {
            ApiKey = apiKey;
            Domain = domainName;
            AppId = appId;
            InstallConfig = config;
            Installed = true;
        }

        public void registerDelegates()
        {
        }

        // The count would come from the server; none is reachable, so no count arrives.
        public void requestUnreadMessagesCount(bool isAsync)
        {
        }

        public void onApplicationQuit()
        {
            Installed = false;
        }

        public void setSDKLanguage(string locale)
        {
            Language = locale;
        }

        public void setNameAndEmail(string userName, string email)
        {
            UserName = userName;
            UserEmail = email;
        }

        public void setUserIdentifier(string identifier)
        {
            UserIdentifier = identifier;
        }

        public void updateMetaData(Dictionary<string, object> metaData)
        {
            MetaData = metaData;
        }

        public void showFAQs(Dictionary<string, object> configMap)
        {
        }

        public void showSingleFAQ(string questionPublishId, Dictionary<string, object> configMap)
        {
        }

        public void showFAQSection(string sectionPublishId, Dictionary<string, object> configMap)
        {
        }

        public void showConversation(Dictionary<string, object> configMap)
        {
        }
    }
}
