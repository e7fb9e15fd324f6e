/*
 * Code-behind for a window that lists AI answer entries for one call log record. The public
 * constructor takes the view model from the DataContext set in XAML, gives it the answer list
 * control, the entries and the record, then calls Init. Dragging moves the window, a border
 * double-click toggles maximized, and Escape or the button closes it, after which audio is
 * stopped.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SmartPhoneBoxApp.Common;
using SmartPhoneBoxApp.ViewModel;

namespace SmartPhoneBoxApp.View
{
    public partial class AIAnswerView
    {
        private AIAnswerViewModel _viewModel;

        private AIAnswerView()
        {
            InitializeComponent();

            this.MouseLeftButtonDown += CallLogRemarkEditMouseLeftButtonDown;
        }

        public AIAnswerView(List<AIAnswerInfoModel> modelList, CallLogRecord callLogModel)
        {
            InitializeComponent();

            this.MouseLeftButtonDown += CallLogRemarkEditMouseLeftButtonDown;
            // If the DataContext is not an AIAnswerViewModel, the cast yields null and no view
            // model setup runs.
            _viewModel = DataContext as AIAnswerViewModel;
            if (_viewModel != null)
            {
                _viewModel.AIAnswerList = AIAnswerList;
                _viewModel.AIAnswerInfoList = modelList;
                _viewModel.CallLogModel = callLogModel;
                _viewModel.Init();
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void CallLogRemarkEditMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove throws when the left button is no longer pressed, so the empty catch
                // absorbs that case.
                DragMove();
            }
            catch
            {
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            _viewModel.SetStopTime(0);
            CommonExcute.StopAudio();
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
                Close();
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (e.ClickCount == 2)
                    WindowState = WindowState == WindowState.Normal ? WindowState.Maximized : WindowState.Normal;
            }
            catch
            {
            }
        }
    }
}
