/*
 * Checks that FileLogger writes entries to a daily text file. The file sits under Logs in the
 * application base directory, optionally in a subfolder chosen by InitLogger. Each test rebuilds
 * the expected path, checks that the file exists and holds the text, then deletes the file and its
 * folder.
 */
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Server.General.Logger;
using System;
using System.IO;

namespace Server.UnitTests.General
{
    [TestClass]
    public class FileLoggerTests
    {
        [TestMethod]
        [DataRow("")]
        [DataRow("TestFolder")]
        public void Log_LogAStringToFile_FileCreatedWithText(string folderName)
        {
            const string testMessage = "This is a simple text entry.";
            var logger = new FileLogger();

            // An empty folder name skips InitLogger, so the logger's default location is expected
            // to be Logs itself.
            if (!string.IsNullOrWhiteSpace(folderName))
            {
                logger.InitLogger(folderName);
            }

            logger.Log(testMessage);

            // The path is base directory, "/Logs/", the folder, "/Log_", then today's year, month
            // and day joined by underscores, plus ".txt". With the empty row the folder part adds
            // nothing, leaving two slashes in a row.
            var logFile = AppDomain.CurrentDomain.BaseDirectory + "/Logs/"
                + folderName + "/Log_" + DateTime.Today.ToString("yyyy_MM_dd") + ".txt";
            Assert.IsTrue(File.Exists(logFile));

            if (File.Exists(logFile))
            {
                var text = File.ReadAllText(logFile);
                StringAssert.Contains(text, testMessage);
                File.Delete(logFile);
            }

            // Directory.Delete without the recursive flag removes only an empty folder. For
            // "TestFolder" it removes Logs/TestFolder, and for the empty row it removes Logs
            // itself.
            if (Directory.Exists(Path.GetDirectoryName(logFile)))
            {
                Directory.Delete(Path.GetDirectoryName(logFile));
            }
        }

        [TestMethod]
        public void LogException_LogAnExceptionToFile_StacktraceAndDescriptionIsLogged()
        {
            Exception loggedException = null;
            var logger = new FileLogger();

            try
            {
                // The exception is actually thrown so that its StackTrace is filled in. A
                // constructed but never thrown exception has no stack trace to compare against.
                throw new Exception();
            }
            catch (Exception e)
            {
                loggedException = e;
                logger.LogException(e);
            }

            var logFile = AppDomain.CurrentDomain.BaseDirectory + "/Logs/Log_" + DateTime.Today.ToString("yyyy_MM_dd") + ".txt";
            Assert.IsTrue(File.Exists(logFile));

            if (File.Exists(logFile))
            {
                var text = File.ReadAllText(logFile);
                // Message holds the default text of a parameterless Exception, since none is
                // supplied.
                StringAssert.Contains(text, loggedException.Message);
                StringAssert.Contains(text, loggedException.StackTrace);
                File.Delete(logFile);
            }

            if (Directory.Exists(Path.GetDirectoryName(logFile)))
            {
                Directory.Delete(Path.GetDirectoryName(logFile));
            }
        }
    }
}
