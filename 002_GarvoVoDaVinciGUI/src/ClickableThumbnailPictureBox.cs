using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;
using System.Reflection;

namespace GarvoVo.DaVinci.GUI
{
	public class ClickableThumbnailPictureBox : System.Windows.Forms.PictureBox
	{
		#region Fields & constants

		protected const int _MinimumTimeBetweenImageOpeningEvents = 50; //milliseconds
		protected const bool _EnableToolTips = false;

		protected string[] _ImagePaths;
		protected int _PrimaryImageIndex;
		protected int _ThumbnailSourceImageIndex;
		protected string _ImageName;
		protected Hashtable _MenuToIndexHashtable;
		protected int _ImageMargin;
		protected ClickableThumbnailContextMenu _ContextMenu;
		protected bool _PopupIsOpen;
		protected DateTime _LastImageOpenEventTime;

		protected ClickableThumbnailToolTip _ToolTip;

		protected bool _ParentDisplayShouldSlide;
		#endregion

		#region Properties

		public string[] ImagePaths
		{
			get
			{
				return _ImagePaths;
			}
			set
			{
				_ImagePaths = value;
				//sort them
				if (_ImagePaths != null && _ImagePaths.Length > 1)
				{
					// A copy is sorted along with each path's given index, so PrimaryImageIndex and
					// ThumbnailSourceImageIndex set earlier still name the same files afterwards.
					int[] givenIndexes = new int[_ImagePaths.Length];
					for (int index = 0; index < givenIndexes.Length; index++)
					{
						givenIndexes[index] = index;
					}
					_ImagePaths = (string[])value.Clone();
					Array.Sort(_ImagePaths, givenIndexes);
					_PrimaryImageIndex = Array.IndexOf(givenIndexes, _PrimaryImageIndex);
					_ThumbnailSourceImageIndex = Array.IndexOf(givenIndexes, _ThumbnailSourceImageIndex);
				}
			}
		}

		public int PrimaryImageIndex
		{
			get
			{
				return _PrimaryImageIndex;
			}
			set
			{
				_PrimaryImageIndex = value;
			}
		}

		public int ThumbnailSourceImageIndex
		{
			get
			{
				return _ThumbnailSourceImageIndex;
			}
			set
			{
				_ThumbnailSourceImageIndex = value;
			}
		}

		public string ImageName
		{
			get
			{
				return _ImageName;
			}
			set
			{
				_ImageName = value;
			}
		}

		public int ImageMargin
		{
			get
			{
				return _ImageMargin;
			}
			set
			{
				_ImageMargin = value;
			}
		}

		public bool ParentDisplayShouldSlide
		{
			get
			{
				return _ParentDisplayShouldSlide;
			}
		}
		#endregion

		#region Constructors, destructors, properties, & other standard methods

		public ClickableThumbnailPictureBox()
		{
			_PopupIsOpen = false;
			_ParentDisplayShouldSlide = true;

			_MenuToIndexHashtable = new Hashtable();
			BackColor = Color.FromArgb(220, 220, 220);
			SizeMode = PictureBoxSizeMode.CenterImage;

			//bind the click events
			DoubleClick += new EventHandler(this.ClickableThumbnailPictureBox_Click);
			//bind the mouse in/out events (the hover events)
			MouseEnter += new EventHandler(this.ClickableThumbnailPictureBox_MouseEnter);
			MouseLeave += new EventHandler(this.ClickableThumbnailPictureBox_MouseLeave);

			//set a default value of two pixels for the margin surrounding the image
			 ImageMargin = 2;
			_LastImageOpenEventTime = DateTime.Now;
		}
		protected override void Dispose(bool disposing)
		{
			// Everything goes through DisposeFunction, which wraps each step in try/catch so one
			// failing release does not stop the rest or base.Dispose.
			DisposeFunction(disposing);
		}
		protected void DisposeFunction(bool disposing)
		{
			//clean up the tooltip
			if (_ToolTip != null)
			{
				//the tooltip keeps a reference to the ToolTipWindow, and does not remove it on disposal
				//so we're going to remove any associated tooltipwindows from the tooltip class manually
				//this is done in a try/catch for possible future changes in framework implementation
				try
				{
					_ToolTip.RemoveAll();
					_ToolTip.Dispose();
					_ToolTip = null;
				}
				catch(Exception tooltipError)
				{
					Console.WriteLine("Error disposing of object: " + tooltipError.Message);
				}
			}

			//clear the hashtable
			try
			{
				_MenuToIndexHashtable.Clear();
				_MenuToIndexHashtable = null;
			}
			catch(Exception hashtableError)
			{
				Console.WriteLine("Error disposing of object: " + hashtableError.Message);
			}

			//dispose of the image
			if (Image != null)
			{
				try
				{
					Image.Dispose();
					Image = null;
				}
				catch(Exception imageError)
				{
					Console.WriteLine("Error disposing of object: " + imageError.Message);
				}
			}

			//dispose of the context menu
			if (_ContextMenu != null)
			{
				try
				{
					_ContextMenu.Dispose();
					_ContextMenu = null;
				}
				catch(Exception contextMenuError)
				{
					Console.WriteLine("Error disposing of object: " + contextMenuError.Message);
				}
			}
			//unregister the events 
			DoubleClick -= new EventHandler(this.ClickableThumbnailPictureBox_Click);
			MouseEnter -= new EventHandler(this.ClickableThumbnailPictureBox_MouseEnter);
			MouseLeave -= new EventHandler(this.ClickableThumbnailPictureBox_MouseLeave);

			//free up the image name and paths... it may be that the control will be disposed, but it will keep these objects around in order to recreate itself
			ImagePaths = null;
			ImageName = "";

			//dispose of the base and the event list
			try
			{
				base.Dispose(disposing);
			}
			catch(Exception imageBoxError)
			{
				Console.WriteLine("Error calling base.Dispose: " + imageBoxError.Message);
			}
			try
			{
				// Disposes the component's event handler list after base.Dispose has raised Disposed.
				this.Events.Dispose();
			}
			catch(Exception eventDisposalError)
			{
				Console.WriteLine("Error disposing of delegate list: " + eventDisposalError.Message);
			}
		}
		protected void ClickableThumbnailPictureBox_MouseLeave(object sender, System.EventArgs e)
		{
			//if the popup is open, then the user's already clicked on the picture
			//and can probably slide the mouse into the list
			//if we move the main window while their cursor is staring at their pointer,
			//the user will immediately hover off the image, causing flicker
			//if we don't close the popup at some point, then someone could just let the
			//thing stay open forever (unlikely, but possible)
			if (!_PopupIsOpen)SetParentDisplaySlideState(true);
		}
		protected void ClickableThumbnailPictureBox_MouseEnter(object sender, System.EventArgs e)
		{
			SetParentDisplaySlideState(false);
		}
		protected void SetParentDisplaySlideState(bool newState)
		{
			_ParentDisplayShouldSlide = newState;
		}
		/// <summary>
		/// Constructor that takes in the image paths and the indices of the
		/// primary image and of the image the thumbnail is built from.
		/// If the configuration is not valid, an error image is displayed.
		/// </summary>
		/// <param name="imagePaths">the paths (in either relative or absolute
		/// context) of the images</param>
		/// <param name="primaryImageIndex">the index of the image opened on double-click</param>
		/// <param name="thumbnailSourceImageIndex">the index of the image the thumbnail is created from</param>
		public ClickableThumbnailPictureBox(string[] imagePaths, int primaryImageIndex, int thumbnailSourceImageIndex)
			: this()
		{
			PrimaryImageIndex = primaryImageIndex;
			ThumbnailSourceImageIndex = thumbnailSourceImageIndex;
			ImagePaths = imagePaths;
			ReloadConfiguration();
		}
		#endregion

		private void InitializeComponent()
		{ 
			((ISupportInitialize)this).BeginInit();
			this.SuspendLayout();
			// 
			// ClickableThumbnailPictureBox
			//
			((ISupportInitialize)this).EndInit();
			this.ResumeLayout(false);
		}

		#region Public methods
		public void ReloadConfiguration()
		{
			bool success = true;
			string errorMessage = "";
			//dispose of the image this replaces
			if (Image != null)
			{
				Image.Dispose();
				Image = null;
			}
			if (ImagePaths == null || ImagePaths.Length == 0)
			{
				errorMessage = "The list of image paths cannot be null or empty.";
				success = false;
			}
			// The null check on ImagePaths lets this run when the path list failed the first test;
			// only the last failing check's message survives, because each failure overwrites
			// errorMessage.
			if (PrimaryImageIndex <0 || (ImagePaths != null && PrimaryImageIndex >= ImagePaths.Length))
			{
				errorMessage = "The primary image index must be specified, and must be within the bounds of the image path list array.";
				success = false;
			}
			if (ThumbnailSourceImageIndex <0 || (ImagePaths != null && ThumbnailSourceImageIndex >= ImagePaths.Length))
			{
				errorMessage = "The thumbnail source image index must be specified, and must be within the bounds of the image path list array.";
				success = false;
			}
			if (success)
			{
				// All three indexes were checked above, so these array reads stay in bounds on
				// this branch.
				SetToolTip(System.IO.Path.GetFileNameWithoutExtension(ImagePaths[PrimaryImageIndex]));
				BuildContextMenu();
				CreateThumbnailImage();
			}
			else
			{
				SetErrorImage(errorMessage);
			}
		}
		protected void BuildContextMenu()
		{
			//destroy the existing context menu
			if (_ContextMenu != null)
			{
				_ContextMenu.Dispose();
			}
			_MenuToIndexHashtable.Clear();
			_ContextMenu = new ClickableThumbnailContextMenu();

			for (int currentIndex = 0; currentIndex < ImagePaths.Length; currentIndex++)
			{
				string menuText = System.IO.Path.GetFileName(ImagePaths[currentIndex]);
				ClickableThumbnailMenuItem parentMenu = new ClickableThumbnailMenuItem(menuText);
				parentMenu.Tag = currentIndex.ToString() + " Parent";

				ClickableThumbnailMenuItem openMenu = new ClickableThumbnailMenuItem("Open With Default Program");
				openMenu.Tag = currentIndex.ToString() + " Open";

				openMenu.SetClickEventHandler(new EventHandler(this.ContextMenu_OpenFile));

				// Keys are menu item hash codes; two items with equal hash codes would make Add
				// throw. The table is cleared when the menu is rebuilt, so it holds this build's
				// items alone.
				_MenuToIndexHashtable.Add(openMenu.GetHashCode(), currentIndex);
				parentMenu.MenuItems.Add(openMenu);

				ClickableThumbnailMenuItem copyMenu = new ClickableThumbnailMenuItem("Copy Path To Clipboard");
				copyMenu.Tag = currentIndex.ToString() + " Copy";
				copyMenu.SetClickEventHandler(new EventHandler(this.ContextMenu_CopyFilePath));

				_MenuToIndexHashtable.Add(copyMenu.GetHashCode(), currentIndex);
				parentMenu.MenuItems.Add(copyMenu);

				_ContextMenu.MenuItems.Add(parentMenu);
			}
			_ContextMenu.SetPopupEventHandler(new EventHandler(this.cmImage_Popup));
			_ContextMenu.SetCollapseEventHandler(new EventHandler(this.cmImage_Collapse));

			this.ContextMenu = _ContextMenu;
		}
		
		#region Context Menu Events
		//Each menu item's hash code is mapped to the index of its image path,
		//so the handlers can find the file the item belongs to.
		
		public bool ThumbnailCallback()
		{
			return true;
		}
		
		/// <summary>
		/// Marks the popup open so MouseLeave leaves the slide state alone while the menu is up.
		/// </summary>
		private void cmImage_Popup(object sender, EventArgs e)
		{
			//turn the display BACK INTO the properties panel
			SetParentDisplaySlideState(false);
			_PopupIsOpen = true;
		}
		private void cmImage_Collapse(object sender, EventArgs e)
		{
			SetParentDisplaySlideState(true);
			_PopupIsOpen = false;
		}
		protected void CreateThumbnailImage()
		{
				if (System.IO.File.Exists(ImagePaths[ThumbnailSourceImageIndex]))
				{
					//try to load the image, check for bogus content
					Image currentImage = null;
					try
					{
						//load the image file into a non-scaled in-memory image
						currentImage = Image.FromFile(ImagePaths[ThumbnailSourceImageIndex]);
						 
						//make sure that we stretch the image AS FAR AS we can in ONE DIRECTION without
						//putting it outside of its constraints
						float newScale = (((float)Height - (2*(float)_ImageMargin))/(float)currentImage.Height);
						if (((float)Width - (2*(float)_ImageMargin))/(float)currentImage.Width < newScale)
						{
							newScale = (((float)Width - (2*(float)_ImageMargin))/(float)currentImage.Width);
						}
						// Truncation to int can yield zero for a very thin image, which makes
						// GetThumbnailImage throw and falls through to the error image.
						int newWidthInPixels = (int)(currentImage.Width * newScale);
						int newHeightInPixels = (int)(currentImage.Height * newScale);
						
						//create a new thumbnail image
						Image = currentImage.GetThumbnailImage(newWidthInPixels,newHeightInPixels,new Image.GetThumbnailImageAbort(ThumbnailCallback),IntPtr.Zero);
						SizeMode = PictureBoxSizeMode.CenterImage;
					}
					catch(Exception e)
					{
						SetErrorImage("Error: " + e.Message);
					}
					finally
					{
						// the source image is disposed whether or not the thumbnail was made
						if (currentImage != null)
						{
							currentImage.Dispose();
						}
					}
				}
				else
				{
					SetErrorImage("Unable to locate the file '" + ImagePaths[ThumbnailSourceImageIndex] + "'.");
				}
		}
		/// <summary>
		/// An unknown path leaves the index unchanged; ReloadConfiguration must be called for the
		/// change to show.
		/// </summary>
		public void SetPrimaryImage(string primaryImagePath)
		{
			int pathIndex = IndexOf(primaryImagePath);
			if (pathIndex > -1)
			{
				PrimaryImageIndex = pathIndex;
			}
		}

		public void SetThumbnailSourceImage(string thumbnailSourceImagePath)
		{
			int pathIndex = IndexOf(thumbnailSourceImagePath);
			if (pathIndex > -1)
			{
				ThumbnailSourceImageIndex = pathIndex;
			}
		}

		/// <summary>
		/// Get the index of the given image
		/// </summary>
		/// <param name="imagePath">The file path to the image.</param>
		/// <returns>The index of the image, or -1 if the image is not found.</returns>
		public int IndexOf(string imagePath)
		{
			// Comparison is exact and case-sensitive; paths given in a different form are not
			// found and return -1. Throws if ImagePaths is null.
			for(int iCounter = 0; iCounter < ImagePaths.Length; iCounter++)
			{
				if (ImagePaths[iCounter] == imagePath)
				{
					return iCounter;
				}
			}

			return -1;
		}

		/// <summary>
		/// The message is not used; this only disposes any existing tooltip and leaves the field
		/// set.
		/// </summary>
		protected void SetToolTip(string message)
		{
			if (_ToolTip != null)
			{
				_ToolTip.Dispose();
			}
		}
		protected void SetErrorImage(string errorMessage)
		{
			Assembly assembly = Assembly.GetExecutingAssembly();
			// The resource name must match the embedded file's namespace-qualified name exactly;
			// otherwise the stream is null and FromStream throws.
			Stream imageStream = assembly.GetManifestResourceStream("GarvoVo.DaVinci.GUI.ImageError.PNG");
			// An image read from a stream needs the stream while it lives, so a copy is shown.
			using (Image streamImage = Image.FromStream(imageStream))
			{
				Image = new Bitmap(streamImage);
			}
			imageStream.Close();
			// Switches away from CenterImage so the error picture fills the box; a later
			// successful load switches back.
			SizeMode= PictureBoxSizeMode.StretchImage;
			SetToolTip(errorMessage);
		}

		protected void DisplayErrorPopup(string errorMessage)
		{
			MessageBox.Show(errorMessage,"Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
		}

		#endregion
		#region Mouse clicked or double click events
		protected void ContextMenu_OpenFile(object sender, EventArgs e)
		{
			Int32 senderHashCode = sender.GetHashCode();
			// Lookup depends on the sender being the same object whose hash code was stored when
			// the menu was built.
			if (_MenuToIndexHashtable.Contains(senderHashCode))
			{
				int menuItemIndex = (int)_MenuToIndexHashtable[senderHashCode];
				OpenFile(menuItemIndex);			
			}
			else
			{
				DisplayErrorPopup("Unable to locate the hash code for the sending object in the mapping table.");
			}
		}
		
		/// <summary>
		/// This function actually performs the task of copying a file's full path to the system clipboard.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected void ContextMenu_CopyFilePath(object sender, EventArgs e)
		{
			Int32 senderHashCode = sender.GetHashCode();
			if (_MenuToIndexHashtable.Contains(senderHashCode))
			{
				int menuItemIndex = (int)_MenuToIndexHashtable[senderHashCode];
				CopyFullPathToClipBoard(menuItemIndex);			
			}
			else
			{
				DisplayErrorPopup("Unable to locate the hash code for the sending object in the mapping table.");
			}
		}
		
		private void ClickableThumbnailPictureBox_Click(object sender, System.EventArgs e)
		{
			OpenFile(this.PrimaryImageIndex);
		}

		/// <summary>
		/// This function actually performs the task of opening a file.
		/// </summary>
		/// <param name="fileIndex"></param>
		protected void OpenFile(int fileIndex)
		{
			// An event within _MinimumTimeBetweenImageOpeningEvents of the last one starts nothing.
			System.TimeSpan timeDifference = DateTime.Now - _LastImageOpenEventTime;
			_LastImageOpenEventTime = DateTime.Now;
			if (timeDifference.TotalMilliseconds < _MinimumTimeBetweenImageOpeningEvents)
			{
				return;
			}
			// fileIndex is not range-checked; callers pass PrimaryImageIndex or a value from the
			// menu table.
			if (File.Exists(_ImagePaths[fileIndex]))
			{
				try
				{
					Process.Start(_ImagePaths[fileIndex]);
				}
				catch (Exception exc)
				{
					DisplayErrorPopup("Unable to open the file '" + _ImagePaths[fileIndex] + "'. The specific error message was '" + exc.Message + "'.");
				}
			}
			else
			{
				DisplayErrorPopup("Unable to locate the file '" + _ImagePaths[fileIndex] + "'.");
			}
		}
		/// <summary>
		/// This function actually performs the task of copying a file path to the system clipboard.
		/// </summary>
		/// <param name="fileIndex"></param>
		protected void CopyFullPathToClipBoard(int fileIndex)
		{
			// Clipboard.SetText needs an STA thread and throws on an empty string.
			Clipboard.SetText(_ImagePaths[fileIndex]);
		}
		#endregion
		#endregion
	}
}
