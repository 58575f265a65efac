// Stand-in for Syncfusion's DataSource (not served): holds the group descriptors a list groups by.
using System.Collections.ObjectModel;

namespace Syncfusion.DataSource
{
    public class GroupDescriptor
    {
        public string PropertyName { get; set; }
    }

    public class DataSource
    {
        public ObservableCollection<GroupDescriptor> GroupDescriptors { get; } = new ObservableCollection<GroupDescriptor>();
    }
}
