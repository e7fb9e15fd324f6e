/*
 * Backs a WPF page that lists rows from the aiunrecordlog SQLite table, filters them by an
 * optional date range, and deletes either the checked rows or all rows. The constructor wires the
 * three commands, sets both dates to now and runs a first search. Both enable flags start false,
 * so that first search has no where clause and loads every row. Each delete asks for confirmation,
 * runs its SQL and then calls Search again, so the shown list is reloaded after a change. Every
 * method catches and logs its own exceptions instead of passing them to the caller.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Newtonsoft.Json.Linq;
using SmartPhoneBoxApp.Common;
using SmartPhoneBoxApp.View;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using WpfUIKit.Controls;
using Application = System.Windows.Application;
using Binding = System.Windows.Data.Binding;
using DataTable = System.Data.DataTable;
using MessageBox = System.Windows.MessageBox;

namespace SmartPhoneBoxApp.ViewModel
{
    public class AIUnRecordQueryViewModel : ViewModelBase
    {
        public AIUnRecordQueryViewModel()
        {
            CommandSearch = new RelayCommand(Search);
            CommandDeleteSelect = new RelayCommand(DeleteSelect);
            CommandClear = new RelayCommand(Clear);
            // Init runs before Search so both dates hold values, though they only filter once an
            // enable flag is set.
            Init();
            Search();
        }

        /// <summary>
        /// When false, the matching date bound is left out of the query, whatever the date field
        /// holds.
        /// </summary>
        private bool isDateTimeStartEnable;

        private bool isDateTimeEndEnable;

        public ICommand CommandSearch { get; set; }

        public ICommand CommandDeleteSelect { get; set; }

        public ICommand CommandClear { get; set; }

        private DateTime dateTimeStart;

        private DateTime dateTimeEnd;

        /// <summary>
        /// Replaced as a whole by Search; its items carry the ischeck flags that DeleteSelect
        /// reads.
        /// </summary>
        private List<UnRecordQueryModel> unRecordList;

        /// <summary>
        /// Opens a modal dialog with the full unrecordmsg text of the selected row, owned by the
        /// main window so it stays above it; does nothing when no row is selected.
        /// </summary>
        public void ShowUnRecordMsgDial()
        {
            try
            {
                if (SelectedUnRecord != null)
                {
                    var dial = new RecordChangeString(SelectedUnRecord.unrecordmsg, CommonExcute.GetStringByName("weishibieguanjianci"));
                    dial.Owner = Application.Current.MainWindow;
                    dial.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex, null);
            }
        }

        /// <summary>
        /// Both dates start at the current time.
        /// </summary>
        private void Init()
        {
            try
            {
                DateTimeStart = DateTime.Now;
                DateTimeEnd = DateTime.Now;
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex, null);
            }
        }

        /// <summary>
        /// Removes every row in the table, not just those shown under the current date filter. The
        /// prompt appears only when the list has rows.
        /// </summary>
        private void Clear()
        {
            try
            {
                if (UnRecordList.Count > 0)
                {
                    if (DialogWindow.ShowMessage(CommonExcute.GetStringByName("quedingshanchusuoyoujiluma"), CommonExcute.GetStringByName("tishi"), MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                    {
                        SQLiteCommon.ExecuteSql(string.Format(@"delete from aiunrecordlog "));
                        Search();
                    }
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex, null);
            }
        }

        private void DeleteSelect()
        {
            try
            {
                // Works from the ischeck flags on the items, not from SelectedUnRecord.
                var checkedList = UnRecordList.Where(t => t.ischeck).ToList();

                if (checkedList.Count > 0)
                {
                    if (DialogWindow.ShowMessage(CommonExcute.GetStringByName("quedingshanchuxuanzhongjiluma"), CommonExcute.GetStringByName("tishi"), MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                    {
                        // Checked ids 3, 7 and 9 give "3,7,9," and then, after TrimEnd, "3,7,9",
                        // so the statement becomes "where id in (3,7,9)". The list is non-empty
                        // here, so the in clause is never empty.
                        string deleteID = string.Empty;
                        checkedList.ForEach(item =>
                        {
                            deleteID += item.id.ToString() + ",";
                        });

                        deleteID = deleteID.TrimEnd(',');

                        SQLiteCommon.ExecuteSql(string.Format(@"delete from aiunrecordlog where id in ({0})", deleteID));

                        Search();
                    }
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex, null);
            }
        }

        private void Search()
        {
            try
            {
                string condition = string.Empty; //查询条件
                var where = new List<string>();
                // The start bound is inclusive and keeps the picked time of day, unlike the end
                // bound below.
                if (IsDateTimeStartEnable)
                {
                    where.Add(string.Format(@"datetime >= '{0}'", DateTimeStart.ToString("yyyy-MM-dd HH:mm:ss")));
                }

                // The end bound is moved to the start of the next day so the picked end day is
                // included as a whole. Example: end 2024-03-05 10:20:00 becomes "datetime < '2024-03-06
                // 00:00:00'", so no part of the next day is taken.
                if (IsDateTimeEndEnable)
                {
                    where.Add(string.Format(@"datetime < '{0}'", DateTimeEnd.Date.AddDays(1).ToString("yyyy-MM-dd HH:mm:ss")));
                }

                // With no flag set, condition stays empty and every row is selected. With both
                // flags set, the two clauses are joined by and.
                if (where.Count > 0)
                {
                    condition = string.Format(@" where {0}", string.Join(" and ", where));
                }
                DataTable dt = SQLiteCommon.GetDataTableBySql(string.Format(@"select * from aiunrecordlog {0}", condition));
                var list = new List<UnRecordQueryModel>();
                // Only four columns are mapped; ischeck is not set here.
                foreach (DataRow row in dt.Rows)
                {
                    var item = new UnRecordQueryModel();
                    item.id = Convert.ToInt32(row["id"]);
                    item.datetime = row["datetime"].ToString();
                    item.phone = row["phone"].ToString();
                    item.unrecordmsg = row["unrecordmsg"].ToString();
                    list.Add(item);
                }
                // Assigning a new list raises the change for UnRecordList. If the query throws,
                // the previous list stays in place.
                UnRecordList = list;
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex, null);
            }
        }

        /// <summary>
        /// Each setter raises PropertyChanged with a literal name, which must match the property
        /// name for bindings to update.
        /// </summary>
        public bool IsDateTimeStartEnable
        {
            get { return isDateTimeStartEnable; }
            set
            {
                isDateTimeStartEnable = value;
                RaisePropertyChanged("IsDateTimeStartEnable");
            }
        }

        public bool IsDateTimeEndEnable
        {
            get { return isDateTimeEndEnable; }
            set
            {
                isDateTimeEndEnable = value;
                RaisePropertyChanged("IsDateTimeEndEnable");
            }
        }

        public DateTime DateTimeStart
        {
            get { return dateTimeStart; }
            set
            {
                dateTimeStart = value;
                RaisePropertyChanged("DateTimeStart");
            }
        }

        public DateTime DateTimeEnd
        {
            get { return dateTimeEnd; }
            set
            {
                dateTimeEnd = value;
                RaisePropertyChanged("DateTimeEnd");
            }
        }

        public List<UnRecordQueryModel> UnRecordList
        {
            get { return unRecordList; }
            set
            {
                unRecordList = value;
                RaisePropertyChanged("UnRecordList");
            }
        }

        private UnRecordQueryModel selectedUnRecord;

        /// <summary>
        /// Only ShowUnRecordMsgDial reads this in this class.
        /// </summary>
        public UnRecordQueryModel SelectedUnRecord
        {
            get { return selectedUnRecord; }
            set
            {
                selectedUnRecord = value;
                RaisePropertyChanged("SelectedUnRecord");
            }
        }
    }
}
