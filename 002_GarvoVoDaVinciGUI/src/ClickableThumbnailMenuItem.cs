using System;
using System.Windows.Forms;

namespace GarvoVo.DaVinci.GUI
{
	/// <summary>
	/// A menu item of the thumbnail's context menu, holding one Click handler at a time.
	/// </summary>
	public class ClickableThumbnailMenuItem : MenuItem
	{
		protected EventHandler _ClickEventHandler;

		public ClickableThumbnailMenuItem(string text) : base(text) { }

		/// <summary>
		/// Replaces the handler previously set through this method.
		/// </summary>
		public void SetClickEventHandler(EventHandler newHandler)
		{
			if (_ClickEventHandler != null)
			{
				Click -= _ClickEventHandler;
			}
			_ClickEventHandler = newHandler;
			Click += _ClickEventHandler;
		}
	}
}
