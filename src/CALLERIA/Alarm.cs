/*
 * Loads an alarm table from XML and keeps a second list of the alarms currently raised for
 * display. Initial creates both lists and LoadFile fills the table, so Initial must run before
 * ShowAlarm or ClearAll, which use the lists. ShowAlarm looks a code up in the table and adds a
 * time-stamped copy to the display list once. It raises the error, warning or inform flag by type
 * and sets DoRefresh for the UI, while ClearAll empties the display list and resets the flags.
 * DoStop, once set by an alarm that asks for it, stays set, since nothing in this class resets it.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace CALLERIA
{
    public class Alarm
    {
        /// <summary>
        /// Every alarm defined in the table file, in file order; only LoadFile fills it.
        /// </summary>
        private List<AlarmTableType> ArmList;
        public List<AlarmTableType> ArmUIList;
        public bool DoStop;
        public bool DoRefresh;
        public bool _ErrorNow;
        public bool _WarningNow;
        public bool _InformNow;
        private bool bInitialOk = false;

        public struct AlarmTableType
        {
            public string DateTime;
            public string Code;//警报标号
            public string Type;//警报类型
            public string Content;//警报标题
            public string Cause;//可能原因
            public string Solution;//解决方法
            public bool DoStop;//发生后是否停止机台运行
        }

        /// <summary>
        /// Resets the three level flags and empties the display list, but leaves DoStop as it is.
        /// </summary>
        public void  ClearAll()
        {
            _ErrorNow = false;
            _InformNow = false;
            _WarningNow = false;
            ArmUIList.Clear();
            DoRefresh = true;
        }


        /// <summary>
        /// 读取警报列表
        /// </summary>
        /// <param name="TablePath">文件路径</param>
        /// <returns>是否读取成功</returns>
        public bool Initial(string TablePath)
        {
            // Both lists are created only here, so LoadFile, ShowAlarm and ClearAll throw if
            // called before Initial.
            ArmList = new List<AlarmTableType>();
            ArmUIList = new List<AlarmTableType>();
            return LoadFile(TablePath);
        }


        /// <summary>
        /// 判断警报是否在已导入的警报列表中
        /// </summary>
        /// <param name="mCode">警报代码</param>
        /// <param name="mArm">现存的警报类型</param>
        /// <returns>返回：是否在已导入的警报列表中</returns>
        private bool IsExistInSummary(string mCode, ref AlarmTableType mArm)
        {
            // A linear scan that returns the first entry whose code matches, so if the file
            // defines a code twice, the earlier element wins.
            for (int i = 0; i < ArmList.Count; i++)
            {
                AlarmTableType item = ArmList[i];
                if (item.Code == mCode)
                {
                    mArm = item;
                    return true;
                }
            }

            return false;
        }



        /// <summary>
        /// 判断警报是否在展示的列表中
        /// </summary>
        /// <param name="mCode">警报代码</param>
        /// <returns>返回：是否在展示的列表中</returns>
        private bool IsExistInUI(string mCode, string content)
        {
            for (int i = 0; i < ArmUIList.Count; i++)
            {
                AlarmTableType item = ArmUIList[i];
                // With content null this compares item.Content to itself, so only the code has to
                // match; with content given, the same code with a different text counts as a new
                // alarm.
                string mContent = content == null ? item.Content : content;
                if (item.Code == mCode && item.Content == mContent)
                {
                    return true;
                }
            }

            return false;
        }

        public bool LoadFile(string TablePath)
        {
            // Both lists are emptied before loading, so a failed load leaves no alarms defined and
            // none shown.
            bInitialOk = false;
            ArmList.Clear();
            ArmUIList.Clear();

            XmlDocument doc = new XmlDocument();
            try
            {
                doc.Load(TablePath);//打开
            }
            catch (Exception e)
            {
                return bInitialOk;
            }

            XmlElement rootNode = (XmlElement)doc.SelectSingleNode("AlarmTable");
            if (rootNode != null)
            {
                // Only the element children are read, so comments are skipped. Convert.ToBoolean
                // throws on a DoStop that is neither "True" nor "False"; this is not caught.
                XmlNodeList nodeList = rootNode.SelectNodes("*");
                string nodeListLastName = "";
                for (int i = 0; i < nodeList.Count; i++)
                {
                    AlarmTableType arm = new AlarmTableType();

                    nodeListLastName = nodeList[i].Name;
                    // The code is the element name without its first character, e.g. an element
                    // named X1001 gives code 1001.
                    arm.Code = nodeListLastName.Substring(1, nodeListLastName.Length - 1);
                    arm.Type = ((XmlElement)nodeList[i]).GetAttribute("Type");
                    arm.Content = ((XmlElement)nodeList[i]).GetAttribute("Content");
                    arm.Cause = ((XmlElement)nodeList[i]).GetAttribute("Cause");
                    arm.Solution = ((XmlElement)nodeList[i]).GetAttribute("Solution");
                    arm.DoStop = Convert.ToBoolean(((XmlElement)nodeList[i]).GetAttribute("DoStop"));
                    ArmList.Add(arm);
                }

                bInitialOk = true;
            }

            return bInitialOk;
        }

        /// <summary>
        /// 展示警报
        /// </summary>
        /// <param name="mCode">警报代码</param>
        public void ShowAlarm(string mCode, string content = null)
        {
            AlarmTableType mArm = new AlarmTableType();
            if (IsExistInSummary(mCode, ref mArm))//警报存在
            {
                if (!IsExistInUI(mCode, content))
                {
                    if (mArm.Type == "K" || mArm.Type == "k")
                    {
                        _ErrorNow = true;
                    }
                    if (mArm.Type == "E" || mArm.Type == "e")
                    {
                        _ErrorNow = true;
                    }
                    if (mArm.Type == "W" || mArm.Type == "w")
                    {
                        _WarningNow = true;
                    }
                    if (mArm.Type == "I" || mArm.Type == "i")
                    {
                        _InformNow = true;
                    }
                    mArm.DateTime = DateTime.Now.ToString("G");
                    if (content != null)
                    {
                        mArm.Content = content;
                    }
                    ArmUIList.Add(mArm);
                    DoRefresh = true;
                }
                // This is checked even when the alarm is already displayed, so a repeat call still
                // sets DoStop.
                if (mArm.DoStop)
                {
                    DoStop = mArm.DoStop;
                }
            }
        }
    }
}
