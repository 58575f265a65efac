/*
 * Shows a progress bar with title, detail and percentage labels. It recalculates the label text
 * and the bar fill from a current and a maximum value whenever either value changes or
 * indeterminate mode is set. The MaxValue and CurrentValue setters ignore unchanged values, and
 * every change goes through UpdateProgress.
 */
using System;
using System.Linq;
using Talnodex.Theta.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Talnodex.Theta.Views.Shared
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExtendedProgressBar : ContentView
    {
        private long _maxValue;
        private long _currentValue;

        public string Title 
        {
            get => lblTitle.Text;
            set => lblTitle.Text = value;
        }

        public Color ThemeColor
        {
            get => progressBarEx.BarColor;
            set => progressBarEx.BarColor = value;
        }

        public long MaxValue
        {
            get => _maxValue;
            set
            {
                if (_maxValue != value)
                {
                    _maxValue = value;
                    UpdateProgress();
                }
            }
        }

        public long CurrentValue
        {
            get => _currentValue;
            set
            {
                if (_currentValue != value)
                {
                    _currentValue = value;
                    UpdateProgress();
                }
            }
        }

        public bool Indeterminate
        {
            get => progressBarEx.Indeterminate;
            set
            {
                progressBarEx.Indeterminate = value;
                UpdateProgress();
            }
        }

        public ExtendedProgressBar()
        {
            InitializeComponent();
        }

        private void UpdateProgress()
        {
            // Indeterminate mode clears both labels but leaves the bar's Progress as it was.
            if (Indeterminate)
            {
                lblDetail.Text = string.Empty;
                lblPercentage.Text = string.Empty;
            }
            else
            {
                // A zero or negative maximum shows 0/0 and 0% and empties the bar, which avoids
                // dividing by zero. CurrentValue is not clamped on this path.
                if (_maxValue <= 0)
                {
                    lblDetail.Text = "0/0";
                    lblPercentage.Text = "0%";
                    progressBarEx.Progress = 0;
                    return;
                }

                // This overwrites the stored field, so after a determinate update CurrentValue
                // reads back no higher than MaxValue.
                _currentValue = Math.Min(_currentValue, _maxValue);

                lblDetail.Text = $"{_currentValue.ToDisplaySize()} / {_maxValue.ToDisplaySize()}";
                // For example, 250 of 1000 gives 0.25, which is shown as 25% and used directly as
                // the bar's Progress fraction.
                var percentage = (_currentValue * 1.0) / _maxValue;
                lblPercentage.Text = $"{Convert.ToInt32(percentage * 100)}%";
                progressBarEx.Progress = percentage;
            }
        }
    }
}
