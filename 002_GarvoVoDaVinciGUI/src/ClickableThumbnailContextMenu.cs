using System;
using System.Windows.Forms;

namespace GarvoVo.DaVinci.GUI
{
	/// <summary>
	/// The thumbnail's context menu, holding one Popup and one Collapse handler at a time.
	/// </summary>
	public class ClickableThumbnailContextMenu : ContextMenu
	{
		protected EventHandler _PopupEventHandler;
		protected EventHandler _CollapseEventHandler;

		/// <summary>
		/// Replaces the handler previously set through this method.
		/// </summary>
		public void SetPopupEventHandler(EventHandler newHandler)
		{
			if (_PopupEventHandler != null)
			{
				Popup -= _PopupEventHandler;
			}
			_PopupEventHandler = newHandler;
			Popup += _PopupEventHandler;
		}

		/// <summary>
		/// Replaces the handler previously set through this method.
		/// </summary>
		public void SetCollapseEventHandler(EventHandler newHandler)
		{
			if (_CollapseEventHandler != null)
			{
				Collapse -= _CollapseEventHandler;
			}
			_CollapseEventHandler = newHandler;
			Collapse += _CollapseEventHandler;
		}
	}
}
