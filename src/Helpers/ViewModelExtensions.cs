/*
 * Creates a new, uniquely named JPEG file in the working folder of AppContext.CurrentViewModel and
 * returns it for the caller to write page images into.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Talnodex.Theta.ViewModels;
using PCLStorage;

namespace Talnodex.Theta.Helpers
{
    public static class ViewModelExtensions
    {
        public static async Task<IFile> CreateTempImage(this AlphaBaseViewModel viewModel)
        {
            var folder = AppContext.CurrentViewModel.WorkingFolder;
            var fileName = "__Page__" + Guid.NewGuid() + ".jpeg";
            // With GenerateUniqueName, PCLStorage changes the name instead of failing if the file
            // already exists.
            return await folder.CreateFileAsync(fileName, CreationCollisionOption.GenerateUniqueName, CancellationToken.None);
        }
    }
}
