/*
 * Abstracts a platform toast of four kinds with title, text and duration, completing with a bool.
 */
using System;
using System.Threading.Tasks;

namespace Talnodex.Theta.Interfaces
{
	public interface IToastNotifier
	{
		Task<bool> Notify(ToastNotificationType type, string title, string description, TimeSpan duration, object context = null);
	}

	public enum ToastNotificationType
	{
		Info,
		Success,
		Error,
		Warning
	}
}
