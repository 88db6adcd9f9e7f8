/*
 * Checks how an ISqlConfig gets its connection string, first from inline JSON and then from a JSON
 * file on disk. The first test runs Json.NET inside a mock callback. The second resolves the
 * configured implementation from the application's Autofac container and reads a temporary file.
 */
using Autofac;
using Autofac.Extras.Moq;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Newtonsoft.Json;
using Server.Configuration;
using System.IO;

namespace Server.UnitTests.Configuration
{
    [TestClass]
    public class SqlConfigTests
    {
        [TestMethod]
        public void LoadConnectionString_DeserializeJson_GetConnectionString()
        {
            string json =
                "{ \"ConnectionString\": \"Data Source = .; Initial Catalog = Warlords;Integrated Security=true\" }";
            string expectedResult = "Data Source = .; Initial Catalog = Warlords;Integrated Security=true";
            string connectionString = "";

            // A loose mock returns default values for any member that is not set up, so only the
            // LoadConnectionString setup below does any work.
            var mock = AutoMock.GetLoose();

            mock.Mock<ISqlConfig>()
                .Setup(x => x.LoadConnectionString(json))
                .Callback((string s) =>
                {
                    var sqlConfig = JsonConvert.DeserializeObject<SqlConfig>(s);
                    connectionString = sqlConfig.ConnectionString;
                });

            var sqlConfigMock = mock.Create<ISqlConfig>();
            sqlConfigMock.LoadConnectionString(json);

            Assert.AreEqual(connectionString, expectedResult);
        }

        [TestMethod]
        public void LoadConnectionString_ReadJsonFile_GetConnectionString()
        {
            // The argument here is a file path, not JSON text as in the test above.
            // GetTempFileName creates an empty file, which is then overwritten.
            string path = Path.GetTempFileName();
            File.WriteAllText(path, "{ \"ConnectionString\": \"Data Source = test\" }");

            var sqlConfig = ContainerConfig.Configure().Resolve<ISqlConfig>();
            sqlConfig.LoadConnectionString(path);
            // Deleting before the assertion means a failed assertion does not leave the temporary
            // file behind.
            File.Delete(path);

            Assert.AreEqual("Data Source = test", sqlConfig.ConnectionString);
        }
    }
}
