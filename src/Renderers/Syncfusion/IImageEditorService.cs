/*
 * Abstracts a platform image editor whose Crop takes an untyped argument.
 */
using PCLStorage;
using Talnodex.Theta.Interfaces;

namespace Talnodex.Theta.Renderers.Syncfusion
{
	public interface IImageEditorService
	{
		void Crop(object o);
	}
}
