/*
 * Exercises the queue grid and the thumbnail picture box inside a real form that is shown on
 * screen. Each queue test builds small directories under a fresh temp root and adds them to a
 * ProcessableItemQueueGrid. It then changes the selection through the grid's single inner
 * DataGridView. The result is checked in two views: the item order read by position from
 * grid.Items, and the order of the visible rows. NewGrid adds the grid to a form and shows the
 * form before any row is read, so row lookups work on a displayed grid.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using GarvoVo.DaVinci.GUI;
using Xunit;

namespace TMSB.Tests
{
	// Windows Forms and libgdiplus draw from one thread at a time, so the window tests never run side by side.
	[Collection("Windows")]
	public class GuiControlsTests
	{
		/// <summary>
		/// Makes one subdirectory per name under root, each holding a one-character a.tif. A name
		/// may contain a separator, so Path.Combine("c", "deep") also creates a parent c that holds
		/// no file. The full paths come back in the order given.
		/// </summary>
		static string[] NewDirectories(string root, params string[] names)
		{
			string[] paths = names.Select(n => Path.Combine(root, n)).ToArray();
			foreach (string path in paths)
			{
				Directory.CreateDirectory(path);
				File.WriteAllText(Path.Combine(path, "a.tif"), "x");
			}
			return paths;
		}

		static ProcessableItemQueueGrid NewGrid(Form form)
		{
			ProcessableItemQueueGrid grid = new ProcessableItemQueueGrid();
			form.Controls.Add(grid);
			form.Show();
			return grid;
		}

		static string[] NamesByPosition(ProcessableItemQueueGrid grid)
		{
			// Builds the names in queue order rather than storage order. For each position p from
			// 1 to Count, it reads the item at the list index that IndexOf(p) returns; with three
			// items, positions 1, 2 and 3 are looked up in turn.
			return Enumerable.Range(1, grid.Items.Count).Select(p => grid.Items[grid.Items.IndexOf(p)].Name).ToArray();
		}

		static DataGridView Rows(ProcessableItemQueueGrid grid)
		{
			// The grid must hold exactly one DataGridView among its direct children, or Single
			// throws and the test fails at once.
			return grid.Controls.OfType<DataGridView>().Single();
		}

		static void Select(DataGridView rows, string name)
		{
			// Clearing first leaves the named row as the only selection. Single also throws when
			// no row, or more than one row, carries that Name value.
			rows.ClearSelection();
			rows.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells["Name"].Value == name).Selected = true;
		}

		[Fact]
		public void QueueGridAddsExistingDirectoriesOnceAndRecursively()
		{
			string root = TestFiles.NewDirectory();
			string[] dirs = NewDirectories(root, "a", "b", Path.Combine("c", "deep"));
			using (Form form = new Form())
			{
				ProcessableItemQueueGrid grid = NewGrid(form);
				List<string> waits = new List<string>();
				// Records the thread each wait starts on, so the assertion can check that both
				// events fire on the test's own thread and in started-then-finished order.
				grid.WaitStarted += delegate { waits.Add("started on " + Thread.CurrentThread.ManagedThreadId); };
				grid.WaitFinished += delegate { waits.Add("finished"); };

				// The list holds dirs[0] twice and a path that was never created. Only two items
				// are expected, so the duplicate and the missing directory are both dropped
				// without an exception.
				grid.AddDirectories(new[] { dirs[0], dirs[1], dirs[0], Path.Combine(root, "missing") }, false);
				Assert.Equal(new[] { "started on " + Thread.CurrentThread.ManagedThreadId, "finished" }, waits);
				Assert.Equal(new[] { dirs[0], dirs[1] }, NamesByPosition(grid));
				Assert.Equal(2, Rows(grid).Rows.Count);

				// Recursive add from the root. a and b are already queued; c/deep is expected to
				// join, but not c, which holds no file, so the order then equals dirs.
				grid.AddDirectories(new[] { root }, true);
				Assert.Equal(dirs, NamesByPosition(grid));
			}
		}

		[Fact]
		public void QueueGridMovesSelectedItemsUpAndDown()
		{
			string[] dirs = NewDirectories(TestFiles.NewDirectory(), "a", "b", "c");
			using (Form form = new Form())
			{
				ProcessableItemQueueGrid grid = NewGrid(form);
				grid.AddDirectories(dirs, false);
				DataGridView rows = Rows(grid);

				// Moving the last row up swaps it with its neighbour, and the moved row stays the
				// only selected row.
				Select(rows, dirs[2]);
				grid.MoveSelectedItemsUp();
				Assert.Equal(new[] { dirs[0], dirs[2], dirs[1] }, NamesByPosition(grid));
				Assert.Equal(dirs[2], rows.SelectedRows.Cast<DataGridViewRow>().Single().Cells["Name"].Value);

				// After the first move the order is a, c, b; moving a down one step gives c, a, b,
				// and the rows must match that order.
				Select(rows, dirs[0]);
				grid.MoveSelectedItemsDown();
				Assert.Equal(new[] { dirs[2], dirs[0], dirs[1] }, NamesByPosition(grid));
				Assert.Equal(NamesByPosition(grid), rows.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["Name"].Value));
			}
		}

		[Fact]
		public void QueueGridRemovesCompletedItems()
		{
			string[] dirs = NewDirectories(TestFiles.NewDirectory(), "a", "b", "c");
			using (Form form = new Form())
			{
				ProcessableItemQueueGrid grid = NewGrid(form);
				grid.AddDirectories(dirs, false);
				// Marks only the first two items Finished by setting Status directly, with no
				// processing run.
				grid.Items[dirs[0]].Status = ProcessableItemStatus.Finished;
				grid.Items[dirs[1]].Status = ProcessableItemStatus.Finished;

				grid.RemoveCompletedItems();

				Assert.Equal(new[] { dirs[2] }, NamesByPosition(grid));
				Assert.Equal(1, Rows(grid).Rows.Count);
			}
		}

		[Fact]
		public void QueueGridRemovesSelectedItemsFromTheBoundList()
		{
			string[] dirs = NewDirectories(TestFiles.NewDirectory(), "a", "b", "c");
			using (Form form = new Form())
			{
				ProcessableItemQueueGrid grid = NewGrid(form);
				grid.AddDirectories(dirs, false);
				DataGridView rows = Rows(grid);

				Select(rows, dirs[1]);
				// The removal must show in three views: position order, storage order of Items,
				// and the grid rows.
				grid.RemoveSelectedItems();

				Assert.Equal(new[] { dirs[0], dirs[2] }, NamesByPosition(grid));
				Assert.Equal(new[] { dirs[0], dirs[2] }, grid.Items.Cast<ProcessableItem>().Select(i => i.Name));
				Assert.Equal(new[] { dirs[0], dirs[2] }, rows.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["Name"].Value));
			}
		}

		[Fact]
		public void ThumbnailShowsTheImageOrFallsBackToTheErrorImage()
		{
			string png = Path.Combine(TestFiles.NewDirectory(), "band.png");
			// The saved PNG is 40 by 20, twice as wide as it is high, which is what makes the
			// fitted size 92 by 46.
			using (Bitmap bitmap = new Bitmap(40, 20))
				bitmap.Save(png, ImageFormat.Png);

			// The indexes name the paths in the given order, which is not the sorted one.
			using (ClickableThumbnailPictureBox box = new ClickableThumbnailPictureBox(new[] { png, png.Replace("band", "a") }, 0, 0))
			{
				Assert.Equal(png, box.ImagePaths[box.PrimaryImageIndex]);
				// The default 100x50 box less a 2 pixel margin fits the wide image to 46 pixels high.
				Assert.Equal(new Size(92, 46), box.Image.Size);
				// The fitted thumbnail is centred, whereas the error image below is stretched.
				Assert.Equal(PictureBoxSizeMode.CenterImage, box.SizeMode);
			}

			// A path with no file behind it yields the embedded error image at its own size. The
			// test loads that resource itself so it can compare sizes.
			using (ClickableThumbnailPictureBox box = new ClickableThumbnailPictureBox(new[] { png + ".missing" }, 0, 0))
			using (Image error = Image.FromStream(typeof(ClickableThumbnailPictureBox).Assembly.GetManifestResourceStream("GarvoVo.DaVinci.GUI.ImageError.PNG")))
			{
				Assert.Equal(error.Size, box.Image.Size);
				Assert.Equal(PictureBoxSizeMode.StretchImage, box.SizeMode);
			}
		}
	}
}
