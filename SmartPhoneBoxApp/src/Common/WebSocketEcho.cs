using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Data;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Windows;
using WebSocketSharp;
using WebSocketSharp.Server;
using System.Security.Principal;
using System.Windows.Controls;

namespace SmartPhoneBoxApp.Common
{
    /// <summary>
    /// Each connected client gets its own instance. It adds itself to ServerExcute.clientList on
    /// open and removes itself on close.
    /// </summary>
    public class WebSocketEcho : WebSocketBehavior
    {
        /// <summary>
        /// The work runs on a task so the websocket-sharp callback returns at once. Exceptions are
        /// logged inside the task, because an async void method cannot pass them to a caller.
        /// </summary>
        protected override async void OnClose(CloseEventArgs e)
        {
            await Task.Factory.StartNew(() =>
            {
                try
                {
                    CommonExcute.WriteLog($"Websocket -> 断开 ID = [{this.ID}] code = [{e.Code}]");
                    ServerExcute.clientList.Remove(this);
                }
                catch (Exception ex)
                {
                    CommonExcute.WriteException(ex);
                }
            });
        }

        protected override async void OnOpen()
        {
            await Task.Factory.StartNew(() =>
            {
                try
                {
                    CommonExcute.WriteLog($"Websocket -> 连接 ID = [{this.ID}]");
                    // Only rows with ispush = '0' are loaded for the initial push.
                    var dataTable = SQLiteCommon.GetDataTableBySql($@"select * from smstable where ispush = '0'");
                    List<NewSMSResult> smslist = new List<NewSMSResult>();
                    if (dataTable.Rows.Count > 0)
                    {
                        int i = 0;
                        foreach (DataRow row in dataTable.Rows)
                        {
                            // Caps the initial push at 40 messages, even when more rows match.
                            if (i >= 40) break;
                            NewSMSResult result = new NewSMSResult();
                            result.phone = row["phone"].ToString();
                            result.content = row["content"].ToString();
                            result.datetime = row["datetime"].ToString();
                            result.type = row["type"].ToString();
                            result.devicename = row["devicename"].ToString();
                            result.ccid = row["ccid"].ToString();
                            result.smsid = row["smsid"].ToString();
                            result.ispush = row["ispush"].ToString();
                            smslist.Add(result);
                            i++;
                        }
                    }
                    // An SMSPush message is sent even when no rows match, in that case with an
                    // empty list. The client joins clientList only after this send has been
                    // queued.
                    SendMessage(CommonExcute.ObjectToString(new ServerResult()
                    {
                        type = ReturnType.SMSPush.ToString(),
                        dynamicdata = smslist
                    }));
                    ServerExcute.clientList.Add(this);
                }
                catch (Exception ex)
                {
                    CommonExcute.WriteException(ex);
                }
            });
        }

        protected override async  void OnMessage(MessageEventArgs e)
        {
            await Task.Factory.StartNew(() =>
            {
                try
                {
                    ServerExcute.DataHandle(this, e.Data);
                }
                catch (Exception ex)
                {
                    CommonExcute.WriteException(ex);
                }
            });
        }
        /// <summary>
        /// Queues the send through CommonTask instead of sending inline. A failed send is logged
        /// and never thrown back to the caller.
        /// </summary>
        public void SendMessage(string msg)
        {
            CommonTask.AddTask(() => 
            {
                try
                {
                    CommonExcute.WriteLog($"Server Send [{this.ID}]: {msg}");
                    Send(msg);
                }
                catch (Exception ex)
                {
                    CommonExcute.WriteException(ex);
                }
            });
        }
    }
}
