/*
 * Checks that Decrypt reverses Encrypt by round-tripping text through both static methods and
 * comparing it with the input.
 */
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Server.General;

namespace Server.UnitTests.General
{
    [TestClass]
    public class EncryptorTests
    {
        [TestMethod]
        public void EncryptDecrypt_ComparePlainText_Identical()
        {
            string text = "This is a plain text.";
            var encrypted = Encryptor.Encrypt(text);

            var plainText = Encryptor.Decrypt(encrypted);
            Assert.AreEqual(text, plainText);
        }

        [TestMethod]
        public void EncryptDecrypt_CompareSampleXml_Identical()
        {
            // The input is shaped like a serialized message: a type name, a "|||" separator, then
            // XML. This tests a longer payload with quotes, angle brackets and namespaces, not
            // just plain words.
            string text = "Shared.Messages.AccountMessage|||" +
                          "<?xml version = \"1.0\" encoding=\"utf - 16\"?>" +
                          "<AccountMessage xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" " +
                          "xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">" +
                          "<Module>Account</Module>" +
                          "<Data>Test for client.</Data>" +
                          "</AccountMessage>";

            var encrypted = Encryptor.Encrypt(text);

            var plainText = Encryptor.Decrypt(encrypted);
            Assert.AreEqual(text, plainText);
        }
    }
}
