/*
 * Nested reply shape: status and msg at the top, then data, then datamulti holding call parties,
 * their IPs, times, risk, tags, audio URLs and transcripts.
 */
namespace SmartPhoneBoxApp.Common
{
    public class RecordCheckResultModel
    {
        public int status { get; set; }
        public string msg { get; set; }
        public RecordCheckResultDataModel data { get; set; }
    }

    public class RecordCheckResultDataModel
    {
        /// <summary>
        /// A single object rather than a list; null when the reply omits it.
        /// </summary>
        public ResordCheckResultDataMulti datamulti { get; set; }
    }

    public class ResordCheckResultDataMulti
    {
        public string caller_ip { get; set; }
        public string callee_ip { get; set; }
        public string caller { get; set; }
        public string callee { get; set; }

        public string out_business { get; set; }
        public string out_call_status { get; set; }
        /// <summary>
        /// All time fields are strings, so callers must parse them; no format is checked here.
        /// </summary>
        public string call_start_time { get; set; }
        public string call_end_time { get; set; }
        public string call_connection_time { get; set; }
        public string risk_level { get; set; }
        public string status { get; set; }
        /// <summary>
        /// Seat and customer audio each get a URL and content text, with a full-audio URL further
        /// down.
        /// </summary>
        public string seats_audio_url { get; set; }
        public string customer_audio_url { get; set; }
        public string seats_audio_content { get; set; }
        public string customer_audio_content { get; set; }

        public string call_time { get; set; }
        public string finish_time { get; set; }
        public string tag { get; set; }
        public string full_audio_url { get; set; }
        public string talk_time { get; set; }
    }
}
