using System;
using System.Windows;
using System.Windows.Threading;

namespace Elrofen.Layouts.UI
{
	/// <summary>
	/// Extension Methods
	/// </summary>
	public static class ExtensionMethods
	{
		private static Action EmptyDelegate = delegate() { };

		/// <summary>
		/// Refreshes the specified UI element.
		/// </summary>
		/// <param name="uiElement">The UI element.</param>
		public static void Refresh(this UIElement uiElement)
		{
			// Blocks until queued work at Render priority or higher has run, forcing a redraw now.
			uiElement.Dispatcher.Invoke(DispatcherPriority.Render, EmptyDelegate);
		}
	}
}
