/*
 * Turns an activation record, given as an XML string, into ActivationVO entries appended to a
 * collection the caller supplies. Parse reads only unprefixed credentials elements, while
 * ParseDevice reads those and then the adept-prefixed ones. Each credentials element found yields
 * exactly one entry holding its user text, its username text and the username's method attribute,
 * with null for any part that is absent. Neither method clears the collection first, and neither
 * touches it when an argument is null or the XML has no top-level activationInfo element.
 */
using System;
using System.Xml;
using System.Collections.ObjectModel;
using DE.Model.VO;

namespace DE.Model.Activation
{
    public class ActivationRecordXMLParser
    {
        /// <summary>
        /// These are matched against qualified element names, so the adept: variants match only
        /// when the prefix written in the XML is literally adept.
        /// </summary>
        private const String TAG_ACTIVATIONINFO = "activationInfo";
        private const String TAG_CREDENTIALS = "credentials";
        private const String TAG_USER = "user";
        private const String TAG_USERNAME = "username";
        private const String ATTR_METHOD = "method";
        private const String TAG_ADEPT_CREDENTIALS = "adept:credentials";
        private const String TAG_ADEPT_USER = "adept:user";
        private const String TAG_ADEPT_USERNAME = "adept:username";

        public static void Parse(ObservableCollection<ActivationVO> activationList, String activationRecord)
        {
            if (activationList != null && activationRecord != null)
            {
                XmlDocument document = new XmlDocument();
                // With no resolver set, external DTDs or entities referenced by the record are not
                // fetched while loading.
                document.XmlResolver = null;
                // Malformed XML, including an empty string, makes LoadXml throw an XmlException to
                // the caller before anything has been added to the collection.
                document.LoadXml(activationRecord);
                // The document indexer returns the first child element with this name, so the root
                // element must be activationInfo or nothing is parsed.
                XmlElement activationInfoElement = document[TAG_ACTIVATIONINFO];
                if (activationInfoElement != null)
                {
                    // GetElementsByTagName searches all descendants, not just direct children, and
                    // returns them in document order.
                    XmlNodeList credentialsLst = activationInfoElement.GetElementsByTagName(TAG_CREDENTIALS);


                    foreach (XmlElement element in credentialsLst)
                    {
                        String userID = null;
                        String userName = null;
                        String userNameMethod = null;
                        // The element indexer looks only at direct children, so a user element
                        // nested deeper inside credentials is ignored and userID stays null.
                        XmlElement child = element[TAG_USER];
                        if (child != null)
                        {
                            userID = child.InnerText;
                        }
                        XmlElement userNameElement = element[TAG_USERNAME];
                        if (userNameElement != null)
                        {
                            userName = userNameElement.InnerText;
                            // GetAttribute returns an empty string, not null, when the method
                            // attribute is missing, so a null method here means the username
                            // element itself was absent.
                            userNameMethod = userNameElement.GetAttribute(ATTR_METHOD);
                        }

                        // An entry is added even when both user and username are missing, giving
                        // an ActivationVO whose three values are all null.
                        activationList.Add(new ActivationVO(userID, userName, userNameMethod));
                    }

                }
            }
        }
        // This is for device activation.
        public static void ParseDevice(ObservableCollection<ActivationVO> activationList, String activationRecord)
        {
            // Unlike Parse, an empty record string is skipped here instead of reaching LoadXml.
            if (activationList != null && activationRecord != null && activationRecord != String.Empty)
            {
                XmlDocument document = new XmlDocument();
                document.XmlResolver = null;
                document.LoadXml(activationRecord);
                XmlElement activationInfoElement = document[TAG_ACTIVATIONINFO];
                if (activationInfoElement != null)
                {
                    XmlNodeList credentialsLst = activationInfoElement.GetElementsByTagName(TAG_CREDENTIALS);

                    foreach (XmlElement element in credentialsLst)
                    {
                        String userID = null;
                        String userName = null;
                        String userNameMethod = null;
                        XmlElement child = element[TAG_USER];
                        if (child != null)
                        {
                            userID = child.InnerText;
                        }
                        XmlElement userNameElement = element[TAG_USERNAME];
                        if (userNameElement != null)
                        {
                            userName = userNameElement.InnerText;
                            userNameMethod = userNameElement.GetAttribute(ATTR_METHOD);
                        }

                        activationList.Add(new ActivationVO(userID, userName, userNameMethod));
                    }

                    // The second pass reads adept:credentials, whose children must also carry the
                    // adept prefix; these entries come after all unprefixed ones, so a record with
                    // one of each yields two entries in that order.
                    credentialsLst = activationInfoElement.GetElementsByTagName(TAG_ADEPT_CREDENTIALS);
                    foreach (XmlElement element in credentialsLst)
                    {
                        String userID = null;
                        String userName = null;
                        String userNameMethod = null;
                        XmlElement child = element[TAG_ADEPT_USER];
                        if (child != null)
                        {
                            userID = child.InnerText;
                        }
                        XmlElement userNameElement = element[TAG_ADEPT_USERNAME];
                        if (userNameElement != null)
                        {
                            userName = userNameElement.InnerText;
                            userNameMethod = userNameElement.GetAttribute(ATTR_METHOD);
                        }

                        activationList.Add(new ActivationVO(userID, userName, userNameMethod));
                    }                    
                }
            }
        }
    }
}
