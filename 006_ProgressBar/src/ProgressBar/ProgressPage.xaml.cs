/*
 * Measures how fast a background counting loop runs while different progress indicators on the
 * page are active. Each check box click updates a count of checked boxes. The first check starts
 * the Worker, and the last uncheck stops it and writes its iterations-per-second rate next to the
 * box just unchecked. The custom indicator is a 600 ms dispatcher timer that blinks an ellipse.
 * Leaving the page stops both the worker and the timer, and returning restarts them from the saved
 * check count and the custom box's state.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using System.Windows.Navigation;

namespace ProgressBar
{
    public partial class ProgressPage : PhoneApplicationPage
    {
        /// <summary>
        /// One Worker serves the page for its whole lifetime; Start and Stop are called repeatedly
        /// as boxes are checked and unchecked.
        /// </summary>
        private Worker _worker;

        public ProgressPage()
        {
            InitializeComponent();
            _worker = new Worker();
        }
        /// <summary>
        /// Number of progress check boxes currently checked; the worker runs while this is above
        /// zero.
        /// </summary>
        private int nChecks;
        private System.Windows.Threading.DispatcherTimer m_timer;
        /// <summary>
        /// A timer is created only when none exists, so repeated starts do not stack Tick handlers.
        /// Stopping detaches the handler and drops the timer, so a later start builds a fresh one.
        /// </summary>
        private void StartStopTimerAnimation(bool bStart)
        {
            if (bStart)
            {
                if (m_timer == null)
                {
                    m_timer = new System.Windows.Threading.DispatcherTimer();
                    m_timer.Interval = new TimeSpan(0, 0, 0, 0, 600);
                    m_timer.Tick += UpdateProgressBar;
                    m_timer.Start();
                }
            }
            else 
            {
                if (m_timer != null)
                {
                    m_timer.Stop();
                    m_timer.Tick -= UpdateProgressBar;
                    m_timer = null;
                }
            }
        }


        /// <summary>
        /// Runs on the UI thread each tick and flips the ellipse between opacity 1.0 and 0.3, so
        /// one blink takes 1.2 s.
        /// </summary>
        private void UpdateProgressBar(object sender, EventArgs e)
        {
            if (m_ellipse.Opacity < 0.5)
                m_ellipse.Opacity = 1.0;
            else 
                m_ellipse.Opacity = 0.3;
        }

        private void ProgressCheckBox_Click(object sender, RoutedEventArgs e)
        {
            CheckBox checkBox = (CheckBox)sender;
            bool? bChecked = checkBox.IsChecked;
            if (bChecked != null)
            {
                if (checkBox == CustomProgressCheckBox)
                {
                    StartStopTimerAnimation((bool)bChecked); // Turn animation on or off
                }
                // Tested before the count changes, so the worker starts on the click that moves
                // the count from zero to one.
                if (nChecks == 0)
                {
                    _worker.Start(); // Start worker thread
                }
                if ((bool)bChecked)
                    nChecks++;
                else 
                    nChecks--;
                // Back at zero means the last box was just unchecked, so that box's result field
                // receives the measured rate.
                if (nChecks == 0)
                {
                    _worker.Stop(); // Stop worker thread
                    Performance = _worker.Performance;

                    if (checkBox == NoneProgressCheckBox)
                        NoneResult.Text = Performance.ToString();
                    else if (checkBox == StdProgressCheckBox)
                        StdResult.Text = Performance.ToString();
                    else if (checkBox == PerfProgressCheckBox)
                        PerfResult.Text = Performance.ToString();
                    else if (checkBox == StoryboardProgressCheckBox)
                        StoryboardResult.Text = Performance.ToString();
                    else if (checkBox == TimerProgressCheckBox)
                        TimerResult.Text = Performance.ToString();
                    else if (checkBox == PerFrameProgressCheckBox)
                        PerFrameResult.Text = Performance.ToString();
                    else if (checkBox == CustomProgressCheckBox)
                        CustomResult.Text = Performance.ToString();
                }
            }
        }

        protected override void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
            // Cleanup to be safe
            _worker.Stop();
            StartStopTimerAnimation(false); // Stop the blink too; OnNavigatedTo starts both again
            base.OnNavigatingFrom(e);
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            // Back on the page: run again what the checked boxes ask for
            if (nChecks > 0)
                _worker.Start();
            StartStopTimerAnimation(CustomProgressCheckBox.IsChecked == true);
        }

        public int Performance
        {
            get { return (int)GetValue(PerformanceProperty); }
            set { SetValue(PerformanceProperty, value); }
        }

        // Using a DependencyProperty as the backing store for Performance.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty PerformanceProperty =
            DependencyProperty.Register("Performance", typeof(int), typeof(ProgressPage), new PropertyMetadata(0));
    }
}
