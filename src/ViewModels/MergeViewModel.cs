/*
 * Holds a bindable list of file entries and keeps IsMergeEmpty current by raising its change
 * notice after each add, remove or clear made through these methods. Changes made directly on
 * MergeItems raise no such notice.
 */
using System;
using System.Linq;
using Talnodex.Theta.Models;
using MvvmHelpers;

namespace Talnodex.Theta.ViewModels
{
    public class MergeViewModel : AlphaBaseViewModel
    {
        bool _isMergePageInitialized;
        public bool IsMergePageInitialized
        {
                get { return _isMergePageInitialized; }
                set { _isMergePageInitialized = value; }
        }

        public ObservableRangeCollection<Models.FileInfo> MergeItems { get; } = new ObservableRangeCollection<Models.FileInfo>();

        public void AddMergeFile(Models.FileInfo model)
        {
            MergeItems.Add(model);
            OnPropertyChanged(nameof(IsMergeEmpty));
        }

        public void RemoveMergeFile(Models.FileInfo model)
        {
            // Matches by Id rather than reference; if nothing matches, null is passed to Remove
            // and the list stays unchanged.
            MergeItems.Remove(MergeItems.FirstOrDefault(p => p.Id == model.Id));
            OnPropertyChanged(nameof(IsMergeEmpty));
        }

        public void ClearMergeFiles()
        {
            MergeItems.Clear();
            OnPropertyChanged(nameof(IsMergeEmpty));
        }

        public bool IsMergeEmpty
        {
            get { return MergeItems.Count <= 0; }
        }

        public MergeViewModel()
        {
        }
    }
}
