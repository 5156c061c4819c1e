/*
 * Appends timestamped text entries to log files, creating the folder and file when they do not
 * exist. WriteOPLog builds one dated file path per log category under the application base
 * directory and hands it to WriteLog. WriteLog reports the outcome as a returned string instead of
 * an exception.
 */
using System;
using System.IO;

namespace RenlaTo
{
    /// <summary>
    /// 类名：IOUtils.cs
    /// 功能：日志记录，文本写入
    /// 版本：v1.0.0.0
    /// 日期：2013-6月27日
    /// </summary>
    public class IOUtils
    {
        /// <summary>
        /// 写日志，方便测试
        /// </summary>
        /// <param name="logType">日志类型</param>
        /// <param name="content">日志内容</param>
        /// <returns>返回0代表未保存成功，1代表保存成功</returns>
        public static string WriteOPLog(LogType logType, string content)
        {
            // Gives one file per day per category, e.g. BaseDirectory/ErrorLog/<date>.txt. The
            // enum name becomes the folder prefix.
            string filePath = AppDomain.CurrentDomain.BaseDirectory + logType + "Log" + Path.DirectorySeparatorChar + DateTime.Now.ToString("yyyy-MM-dd") + ".txt";

            return WriteLog(filePath, content);
        }


        /// <summary>
        /// 写入日志记录方法
        /// </summary>
        /// <param name="filePath">文件路径</param>
        /// <param name="content">当前日志内容</param>
        /// <returns></returns>
        public static string WriteLog(string filePath, string content)
        {
            string folderpath;
            // The folder is everything before the last separator, with backslash tried before
            // slash. A path containing neither returns a failure string without writing.
            int i = filePath.LastIndexOf("\\");
            if (i == -1)
            {
                i = filePath.LastIndexOf("/");
            }
            if (i == -1)
            {
                return "0:路径出错";
            }
            folderpath = filePath.Substring(0, i);
            try
            {
                if (Directory.Exists(folderpath) == false)
                {
                    Directory.CreateDirectory(folderpath);
                }
                if (File.Exists(filePath) == false)
                {
                    // Close releases the handle from File.Create before AppendAllText reopens the
                    // file.
                    FileStream fs = File.Create(filePath);
                    fs.Close();
                }
                string nowTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                // Each entry is the time, a tab and the content, followed by a blank line.
                File.AppendAllText(filePath, nowTime + "\t" + content + "\r\n\r\n");
                return "1:日志保存成功";
            }
            catch (Exception e)
            {
                // Any exception comes back as "0:" plus its message, so callers must check the
                // prefix.
                return "0:" + e.Message;
            }

        }

        /// <summary>
        /// 日志类型
        /// </summary>
        public enum LogType
        {
            /// <summary>
            /// Member names become folder names, for example Operate becomes OperateLog.
            /// </summary>
            Operate,
            Warning,
            Error,
            SQL
        }
    }
}
