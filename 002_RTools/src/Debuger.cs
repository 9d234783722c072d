/*
 * A static logging front end over UnityEngine.Debug that gates console output with one flag and,
 * when file logging is on, queues timestamped lines and appends them to a text file under the
 * persistent data path. Init has to run first: it sets both flags, empties and recreates the file,
 * and subscribes to Application.logMessageReceived, so messages Unity reports through that event
 * are queued as well. While m_startpushTime is negative, LogToFile writes each queued line at
 * once; after the first Update, lines wait until Update sees m_pushTime seconds pass. StartTimeLog
 * and EndTimeLog share m_startTime to report elapsed time.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace R_Tools
{
    public class Debuger
    {
        public enum LogStep
        {
            Init,
            Update,
            Destroy,
        }

        private static FileInfo m_fileInfo = null;
        private static string m_fileName = "Log.txt";
        /// <summary>
        /// Built once when the class is first used, joining the folder and file name with '/'.
        /// </summary>
        private static string m_filePath = Application.persistentDataPath + Path.AltDirectorySeparatorChar + m_fileName;
        private static bool m_IsOpenConsoleLog = true;
        private static bool m_IsOpenFileLog = true;
        private static List<string> m_pushList = new List<string>();
        /// <summary>
        /// Seconds between flushes; Init replaces it only when file logging is turned on.
        /// </summary>
        private static float m_pushTime = 0.5f;
        /// <summary>
        /// A negative value means no flush window has started, so every LogToFile call writes
        /// through to disk. Update or SetPushTime makes it non-negative, and from then on lines
        /// wait for Update.
        /// </summary>
        private static float m_startpushTime = -1f;
        /// <summary>
        /// A single shared start time, so a second StartTimeLog before EndTimeLog overwrites it and
        /// End reports time since the latest Start.
        /// </summary>
        private static float m_startTime = 0;
        private static StreamReader sr = null;
        private static StreamWriter sw = null;

        /// <summary>
        /// Needs m_fileInfo set. Deleting and then calling CreateText leaves a file holding only
        /// the header line, and OnWrite appends only to a file that exists.
        /// </summary>
        private static void ClearAndReCreateLogFile()
        {
            m_fileInfo.Delete();
            sw = m_fileInfo.CreateText();
            sw.WriteLine(System.DateTime.Now.ToString() + " : HWQP Game Log!");
            sw.Close();
            sw.Dispose();
        }

        /// <summary>
        /// Example: Start at 2.0 and End at 3.5 give SpendTime = 1.5. The name plus "&gt;&gt;" is
        /// left-aligned in 24 characters.
        /// </summary>
        public static void EndTimeLog(LogStep step, string name)
        {
            if (m_IsOpenFileLog)
            {
                LogToFile(
                    string.Format("End   " + step + " <<{0,-24}|", name + ">>") +
                    " End   Time: " + string.Format("{0,-14}|", Time.realtimeSinceStartup) +
                    " SpendTime = " + (Time.realtimeSinceStartup - m_startTime));
            }
        }

        public static void LogException(System.Exception e)
        {
            if (m_IsOpenConsoleLog)
            {
                UnityEngine.Debug.LogException(e);
            }
        }

        public static void Init(bool isOpenFileLog, bool isOpenConsoleLog, float pushTime)
        {
            // This runs before the flags are set, so it follows the previous console flag, which
            // starts as true.
            LogWarning("Log init isOpenFileLog:" + isOpenFileLog + ",isOpenConsoleLog:" + isOpenConsoleLog);

            OpenOrCloseFileLog(isOpenFileLog);
            OpenOrCloseConsoleLog(isOpenConsoleLog);
            if (isOpenFileLog)
            {
                m_fileInfo = new FileInfo(m_filePath);
                ClearAndReCreateLogFile();
                m_pushTime = pushTime;
                // Each Init call with file logging adds another handler, so a second such call
                // would queue every message twice.
                Application.logMessageReceived += LogCallBack;
            }
        }

        public static void Log(object str)
        {
            if (m_IsOpenConsoleLog)
            {
                UnityEngine.Debug.Log(str);
            }
        }
        public static void LogFormat(string format, params object[] args)
        {
            if (m_IsOpenConsoleLog)
            {
                UnityEngine.Debug.LogFormat(format,args);
            }
        }

        public static void Log(object str, Object obj)
        {
            if (m_IsOpenConsoleLog)
            {
                UnityEngine.Debug.Log(str, obj);
            }
        }

        /// <summary>
        /// Writes an error through UnityEngine.Debug, whatever the console flag. It fires for null,
        /// for a boxed value equal to int 0 (0L or 0f are different types and do not match), or for
        /// a reference whose Equals reports null, such as a destroyed UnityEngine.Object.
        /// </summary>
        public static void LogAssert(object obj)
        {
            if (obj == null)
            {
                Debug.LogError(obj);
            }
            else if (obj.GetType().IsValueType)
            {
                if (obj.Equals(0))
                {
                    Debug.LogError(obj);
                }
            }
            else
            {
                if (obj.Equals(null))
                {
                    Debug.LogError(obj);
                }
            }
        }
        /// <summary>
        /// Exceptions get a type prefix plus their stack trace as a second queued entry; other
        /// types queue only the message.
        /// </summary>
        private static void LogCallBack(string logString, string stackTrace, LogType type)
        {
            if (type == LogType.Exception)
            {
                LogToFile(type.ToString() + " : " + logString);
                LogToFile(stackTrace);
            }
            else
            {
                LogToFile(logString);
            }
        }
        public static void LogError(object str)
        {
            if (m_IsOpenConsoleLog)
            {
                UnityEngine.Debug.LogError(str);
            }
        }

        public static void LogError(object str, UnityEngine.Object obj)
        {
            if (m_IsOpenConsoleLog)
            {
                UnityEngine.Debug.LogError(str, obj);
            }
        }

        /// <summary>
        /// Line format is the date and time, then the real time since startup with ")" appended and
        /// padded to 12 characters, then the text. A null str throws at ToString.
        /// </summary>
        public static void LogToFile(object str)
        {
            if (m_IsOpenFileLog)
            {
                m_pushList.Add(System.DateTime.Now.ToString() +
                    "(" + string.Format("{0,-12}", Time.realtimeSinceStartup + ")") + " : " +
                    str.ToString());
                // No flush window is running yet, so the line is written immediately.
                if (m_startpushTime < 0)
                {
                    OnWrite();
                }
            }
        }

        public static void LogWarning(object str)
        {
            if (m_IsOpenConsoleLog)
            {
                UnityEngine.Debug.LogWarning(str);
            }
        }

        public static void LogWarning(object str, UnityEngine.Object obj)
        {
            if (m_IsOpenConsoleLog)
            {
                UnityEngine.Debug.LogWarning(str, obj);
            }
        }

        /// <summary>
        /// If the file does not exist, for example because Init never enabled file logging, lines
        /// stay in m_pushList and keep growing.
        /// </summary>
        private static void OnWrite()
        {
            if (m_fileInfo == null)
                m_fileInfo = new FileInfo(m_filePath);
            if (m_fileInfo.Exists && m_pushList.Count > 0)
            {
                sw = m_fileInfo.AppendText();
                for (int i = 0; i < m_pushList.Count; i++)
                {
                    sw.WriteLine(m_pushList[i]);
                }
                m_pushList.Clear();
                sw.Close();
                sw.Dispose();
            }
        }

        private static void OpenOrCloseConsoleLog(bool isOpen)
        {
            m_IsOpenConsoleLog = isOpen;
        }

        private static void OpenOrCloseFileLog(bool isOpen)
        {
            m_IsOpenFileLog = isOpen;
        }

        /// <summary>
        /// Returns null when opening fails, including when m_fileInfo was never set, because the
        /// resulting exception is caught. Otherwise it returns one entry per file line.
        /// </summary>
        public static ArrayList ReadLogFile()
        {
            try
            {
                sr = m_fileInfo.OpenText();
            }
            catch (System.Exception ex)
            {
                UnityEngine.Debug.Log(ex.Message);
                return null;
            }
            string str = string.Empty;
            ArrayList list = new ArrayList();
            while ((str = sr.ReadLine()) != null)
            {
                list.Add(str);
            }
            sr.Close();
            sr.Dispose();
            return list;
        }

        /// <summary>
        /// Sets the start of the current flush window, not the interval. A negative value brings
        /// back immediate writes until the next Update.
        /// </summary>
        public static void SetPushTime(float time)
        {
            m_startpushTime = time;
        }
        public static void StartTimeLog(LogStep step, string name)
        {
            if (m_IsOpenFileLog)
            {
                m_startTime = Time.realtimeSinceStartup;
                LogToFile(
                    string.Format("Start " + step + " <<{0,-24}|", name + ">>") +
                    " Start Time: " + string.Format("{0,-14}|", Time.realtimeSinceStartup));
            }
        }

        /// <summary>
        /// Example with m_pushTime 0.5: the first call at 10.0 starts the window, a call at 10.3
        /// does nothing, and a call at 10.6 flushes and restarts the window at 10.6.
        /// </summary>
        public static void Update()
        {
            if (m_startpushTime < 0)
            {
                m_startpushTime = Time.realtimeSinceStartup;
            }

            if (Time.realtimeSinceStartup - m_startpushTime >= m_pushTime)
            {
                OnWrite();
                m_startpushTime = Time.realtimeSinceStartup;
            }
        }
        public static void LogColor(object message)
        {
            LogColor(message.ToString(), Color.red, LogType.Log);
        }

        public static void LogColor(object message, Color color)
        {
            LogColor(message.ToString(), color, LogType.Log);
        }

        public static void LogWarningColor(object message)
        {
            LogColor(message.ToString(), Color.red, LogType.Warning);
        }

        public static void LogWarningColor(object message, Color color)
        {
            LogColor(message.ToString(), color, LogType.Warning);
        }

        public static void LogErrorColor(object message)
        {
            LogColor(message.ToString(), Color.red, LogType.Error);
        }

        public static void LogErrorColor(object message, Color color)
        {
            LogColor(message.ToString(), color, LogType.Error);
        }

        /// <summary>
        /// Wraps the text in a rich-text color tag; a LogType other than Log, Warning or Error
        /// prints nothing.
        /// </summary>
        public static void LogColor(object message, Color color, LogType logType)
        {
            if (m_IsOpenConsoleLog)
            {
                string colorMsg = "<color=#" + GetColorHex(color) + "> " + message.ToString() + "</color>";
                switch (logType)
                {
                    case LogType.Log:
                        {
                            Debug.Log(colorMsg);
                        }
                        break;
                    case LogType.Warning:
                        {
                            Debug.LogWarning(colorMsg);
                        }
                        break;
                    case LogType.Error:
                        {
                            Debug.LogError(colorMsg);
                        }
                        break;
                }

            }
        }

        /// <summary>
        /// Each channel from 0–1 is scaled to 0–255 and written as two hex digits in RGBA order, so
        /// Color.red (1,0,0,1) becomes "FF0000FF".
        /// </summary>
        private static string GetColorHex(Color color)
        {
            int r = Mathf.RoundToInt(color.r * 255f);
            int g = Mathf.RoundToInt(color.g * 255f);
            int b = Mathf.RoundToInt(color.b * 255f);
            int a = Mathf.RoundToInt(color.a * 255f);
            return string.Format("{0:X2}{1:X2}{2:X2}{3:X2}", r, g, b, a);
        }
    }
}
