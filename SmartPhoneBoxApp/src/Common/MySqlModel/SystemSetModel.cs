/*
 * Maps rows of the systemset table. A row holds a port, a recording path, a stop-call switch with
 * its content, two optional time windows and a dial-number limit.
 */
using ZENVIVEL.Data.DefineAttribute;

namespace SmartPhoneBoxApp.Common.MySqlModel
{
    [Table(Name = "systemset")]
    public class SystemSetModel
    {
        [Column(Name = "ID", PrimarkKey = true, AutoIncrement = true)]
        public int ID { get; set; }

        [Column(Name = "Port")]
        public int Port { get; set; }

        [Column(Name = "RecordPath")]
        public string RecordPath { get; set; }

        [Column(Name = "IsStopCall")]
        public bool IsStopCall { get; set; }

        [Column(Name = "StopCallContent")]
        public string StopCallContent { get; set; }

        /// <summary>
        /// Each time window is an enable flag with start and end times held as strings, so their
        /// format depends on whoever writes them. Time2 repeats the Time1 layout.
        /// </summary>
        [Column(Name = "Time1Enable")]
        public bool Time1Enable { get; set; }

        [Column(Name = "Time1Start")]
        public string Time1Start { get; set; }

        [Column(Name = "Time1End")]
        public string Time1End { get; set; }

        [Column(Name = "Time2Enable")]
        public bool Time2Enable { get; set; }

        [Column(Name = "Time2Start")]
        public string Time2Start { get; set; }
        [Column(Name = "Time2End")]
        public string Time2End { get; set; }

        /// <summary>
        /// The int limit in LimitDialNumber is paired with this flag.
        /// </summary>
        [Column(Name = "IsLimitDialNumber")]
        public bool IsLimitDialNumber { get; set; }

        [Column(Name ="LimitDialNumber")]
        public int LimitDialNumber { get; set; }
    }
}
