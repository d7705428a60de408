using System.Windows.Forms;

namespace GarvoVo.DaVinci.GUI
{
	/// <summary>
	/// The tooltip of a thumbnail.
	/// </summary>
	public class ClickableThumbnailToolTip : ToolTip
	{
	}
}
