/*
 * Checks how ActivationRecordXMLParser reads an activation record. Parse takes only the unprefixed
 * credentials, and ParseDevice also reads the adept-prefixed form. ParseDevice leaves the list
 * untouched for an empty string, and a root other than activationInfo yields no entries.
 */
using System.Collections.ObjectModel;
using DE.Model.Activation;
using DE.Model.VO;
using Xunit;

namespace DE.Tests
{
    public class ActivationRecordTests
    {
        /// <summary>
        /// One record holds both credentials forms. The prefixed form has an empty method and is
        /// the one the device test expects to be anonymous.
        /// </summary>
        private const string Record =
            "<activationInfo xmlns:adept=\"urn:test:adept\">" +
            "<credentials><user>urn:uuid:1</user><username method=\"AccountID\">reader@example.org</username></credentials>" +
            "<adept:credentials><adept:user>urn:uuid:2</adept:user><adept:username method=\"\">anon</adept:username></adept:credentials>" +
            "</activationInfo>";

        [Fact]
        public void ComputerRecordReadsPlainCredentialsOnly()
        {
            ObservableCollection<ActivationVO> list = new ObservableCollection<ActivationVO>();
            ActivationRecordXMLParser.Parse(list, Record);
            // Assert.Single also fails if the prefixed credentials were read as a second entry.
            ActivationVO vo = Assert.Single(list);
            Assert.Equal("urn:uuid:1", vo.UserID);
            Assert.Equal("reader@example.org", vo.UserName);
            Assert.Equal("AccountID", vo.Method);
            Assert.False(vo.IsAnonymous);
        }

        [Fact]
        public void DeviceRecordReadsBothFormsAndSkipsAnEmptyRecord()
        {
            ObservableCollection<ActivationVO> list = new ObservableCollection<ActivationVO>();
            ActivationRecordXMLParser.ParseDevice(list, string.Empty);
            Assert.Empty(list);
            ActivationRecordXMLParser.ParseDevice(list, Record);
            // There is one entry per credentials form, with the prefixed form second.
            Assert.Equal(2, list.Count);
            Assert.Equal("urn:uuid:2", list[1].UserID);
            Assert.True(list[1].IsAnonymous);
        }

        [Fact]
        public void OtherRootAddsNothing()
        {
            ObservableCollection<ActivationVO> list = new ObservableCollection<ActivationVO>();
            ActivationRecordXMLParser.Parse(list, "<other><credentials><user>x</user></credentials></other>");
            Assert.Empty(list);
        }
    }
}
