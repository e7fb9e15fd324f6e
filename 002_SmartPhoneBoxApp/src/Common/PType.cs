// ProgramType is another name callers use for PType.
global using ProgramType = SmartPhoneBoxApp.Common.PType;

namespace SmartPhoneBoxApp.Common
{
    public enum PType
    {
        /// <summary>
        /// Local is the default (0) value.
        /// </summary>
        Local,
        LAN,

        // 其他调用处对单机(本地SQLite)模式和网络版的叫法
        LOCAL = Local, LOCALHOST = Local, SingleProgram = Local, SINGLE = Local, SQLite = Local, MDB = Local,
        EDITION1 = Local, INDIVIDUAL = Local, Default = Local, None = Local, InNetwork = Local,
        Desktop = Local, SingleVersion = Local, 一体机 = Local,
        CLIENT = LAN
    }
}
