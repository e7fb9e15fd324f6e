/*
 * Holds application-wide lists as static properties: column orders, task reminders and
 * device-to-card-board bindings. Each getter returns the live list instance and each setter
 * replaces it outright. Callers therefore share one mutable list, and nothing here locks around
 * reads or writes.
 */
using System.Collections.Generic;
using System.Windows;

namespace SmartPhoneBoxApp.Common
{
    public class GlobalDBList
    {
        #region DiyPhoneColumnsList DIY界面设置

        /// <summary>
        /// Each backing list starts empty rather than null, so a read before any assignment returns
        /// an empty list. Assigning null through a setter would make later reads return null.
        /// </summary>
        private static List<string> diyPhoneColumnsList = new List<string>();
        public static List<string> DiyPhoneColumnsList {
            get
            {
                return diyPhoneColumnsList;
            }
            set
            {
                diyPhoneColumnsList = value;
            }
        }
        #endregion

        private static List<TaskRemindModel> taskRemindList = new List<TaskRemindModel>();
        public static List<TaskRemindModel> TaskRemindList
        {
            get { 
                return taskRemindList;
            }
            set {
                taskRemindList = value;
            }
        }


        #region ContactsColumnsOrder 通讯录界面设置

        private static List<string> contactsColumnsOrder = new List<string>();
        public static List<string> ContactsColumnsOrder {
            get
            {
                return contactsColumnsOrder;
            }
            set
            {
                contactsColumnsOrder = value;
            }
        }
        #endregion

        #region DeviceCBCarList 设备卡商板子间绑定DeviceCBCarInfo
        //SIM两个设备配对再次插入需要指定设备名和板子

        private static List<DeviceCBCarInfo> deviceCBCarList = new List<DeviceCBCarInfo>();
        public static List<DeviceCBCarInfo> DeviceCBCarList
        {
            get
            {
                return deviceCBCarList;
            }
            set
            {
                deviceCBCarList = value;
            }
        }
        #endregion
    }

}
