using System;
using System.IO;
using RenlaTo;
using Xunit;

namespace RenlaTo.Tests
{
    /// <summary>
    /// IOUtils log files
    /// </summary>
    public class IOUtilsTests
    {
        /// <summary>
        /// The day's file under the type's folder, and a path with no folder
        /// </summary>
        [Fact]
        public void WriteLogs()
        {
            string content = "log " + Guid.NewGuid();
            Assert.StartsWith("1:", IOUtils.WriteOPLog(IOUtils.LogType.Error, content));
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ErrorLog", DateTime.Now.ToString("yyyy-MM-dd") + ".txt");
            Assert.Contains("\t" + content + "\r\n\r\n", File.ReadAllText(file));
            Assert.Equal("0:路径出错", IOUtils.WriteLog("nofolder.txt", content));
        }
    }
}
