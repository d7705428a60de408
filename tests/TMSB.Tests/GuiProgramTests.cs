/*
 * Drives the whole desktop program end to end. A main window is shown and scan directories holding
 * four band files are queued. The DaVinci command box is pointed at the launcher under
 * stubs/davinci, and Start opens a status window whose engines run while the test waits. WaitFor
 * pumps the message loop until queue items, engine states or new windows reach the expected
 * condition. Engine objects are read through a private field by reflection. AnswerMessageBox must
 * be armed before the action that opens a modal box, because that action blocks until the box is
 * answered.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using GarvoVo.DaVinci;
using GarvoVo.DaVinci.GUI;
using TMSBGUI;
using Xunit;

namespace TMSB.Tests
{
	[Collection("Windows")]
	public class GuiProgramTests
	{
		/// <summary>
		/// Every scan gets these four band files with dummy contents. The program is expected to
		/// write its PNG images into a TMSB subdirectory of the scan.
		/// </summary>
		static readonly string[] Bands = { "Infrared.tif", "Red.tif", "Green.tif", "Blue.tif" };

		static string NewScan(string root, string name)
		{
			string path = Path.Combine(root, name);
			Directory.CreateDirectory(path);
			foreach (string band in Bands)
				File.WriteAllText(Path.Combine(path, band), "x");
			return path;
		}

		static string DaVinci()
		{
			// Walks up from the test assembly's directory until stubs/davinci/davinci exists, the
			// same search TestFiles.StandIn makes.
			DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
			while (!File.Exists(Path.Combine(dir.FullName, "stubs", "davinci", "davinci")))
				dir = dir.Parent;
			return Path.Combine(dir.FullName, "stubs", "davinci", "davinci");
		}

		static T Find<T>(Control root, string name) where T : Control
		{
			// Searches all descendants by control name, so a missing or duplicated name makes
			// Single fail the test.
			return (T)root.Controls.Find(name, true).Single();
		}

		/// <summary>
		/// Pumps the message loop, so the status window gets the engines' events, until the
		/// condition holds.
		/// </summary>
		static void WaitFor(Func<bool> condition)
		{
			// Gives each condition up to 90 seconds. Between checks, DoEvents processes pending
			// window messages and the 20 ms sleep keeps the loop from spinning.
			DateTime end = DateTime.Now.AddSeconds(90);
			while (!condition())
			{
				Assert.True(DateTime.Now < end, "timed out");
				Application.DoEvents();
				Thread.Sleep(20);
			}
		}

		/// <summary>
		/// Queues the directories in the main window, gives the DaVinci stand-in and presses Start.
		/// </summary>
		static frmProcessingStatus Start(frmMain main, params string[] directories)
		{
			main.Show();
			Find<ProcessableItemQueueGrid>(main, "pqgQueue").AddDirectories(directories, false);
			Find<TextBox>(main, "txtDaVinciCommand").Text = DaVinci();
			Find<Button>(main, "btnStart").PerformClick();
			// Pressing Start is expected to leave exactly one processing status window among the
			// open forms.
			return Application.OpenForms.OfType<frmProcessingStatus>().Single();
		}

		static Control[] Descendants(Control root)
		{
			// Depth-first: each control is followed by all of its own descendants, so controls
			// nested at any depth are reached.
			return root.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Descendants(c))).ToArray();
		}

		static ProcessableItem QueueItem(frmMain main, string directory)
		{
			return Find<ProcessableItemQueueGrid>(main, "pqgQueue").Items[directory];
		}

		static TMSBEngine Engine(frmProcessingStatus status)
		{
			// The engine is reached through the private _GUIEngineMonitor field and the first
			// engine of its controller. It can still be null early on, so callers first wait for a
			// non-null value.
			FieldInfo monitor = typeof(frmProcessingStatus).GetField("_GUIEngineMonitor", BindingFlags.NonPublic | BindingFlags.Instance);
			return ((TMSBGUIEngineMonitor)monitor.GetValue(status)).Controller.Engines[0].Engine;
		}

		/// <summary>
		/// Answers the next message boxes in turn; each runs its own message loop, in which this
		/// timer ticks.
		/// </summary>
		static void AnswerMessageBox(params DialogResult[] answers)
		{
			// Each tick looks for a modal form and sets its DialogResult from the queue, which
			// closes it. Once the answers run out, the timer is disposed so it stops ticking.
			Queue<DialogResult> left = new Queue<DialogResult>(answers);
			Form answered = null;
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
			timer.Tick += delegate
			{
				// Skipping the box answered last keeps a box that is still closing from consuming
				// the next answer.
				Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal && f != answered);
				if (box != null)
				{
					answered = box;
					box.DialogResult = left.Dequeue();
					if (left.Count == 0)
						timer.Dispose();
				}
			};
			timer.Start();
		}

		[Fact]
		public void StartRunsBothDirectoriesAndShowsTheirImagesInTheMainQueue()
		{
			string root = TestFiles.NewDirectory();
			string[] dirs = { NewScan(root, "a"), NewScan(root, "b") };
			using (frmMain main = new frmMain())
			using (frmProcessingStatus status = Start(main, dirs))
			{
				// Both directories go through the one status window; the wait ends only when both
				// queue items in the main window read Finished.
				WaitFor(() => dirs.All(d => QueueItem(main, d).Status == ProcessableItemStatus.Finished));

				foreach (string dir in dirs)
				{
					int images = Directory.GetFiles(Path.Combine(dir, "TMSB"), "*.png").Length;
					Assert.True(images > 1);
					// Each generated PNG counts as one success, and the information text repeats
					// the count; for example, 5 images give "5 images generated".
					Assert.Equal(images, QueueItem(main, dir).SuccessCount);
					Assert.Equal(images + " images generated", QueueItem(main, dir).Information);
				}
				// One status display is expected for both directories. Its thumbnail count must
				// equal the PNGs in the TMSB folder of the directory it shows, and every thumbnail
				// must have an image.
				EngineStatusDisplay display = status.StatusDisplays.Single();
				ClickableThumbnailPictureBox[] thumbnails = Descendants(display).OfType<ClickableThumbnailPictureBox>().ToArray();
				Assert.Equal(Directory.GetFiles(Path.Combine(display.DirectoryName, "TMSB"), "*.png").Length, thumbnails.Length);
				Assert.All(thumbnails, t => Assert.NotNull(t.Image));
				// A run with no errors must not open the error summary.
				Assert.Empty(Application.OpenForms.OfType<frmErrorSummary>());
			}
		}

		[Fact]
		public void PauseResumeAndStopChangeTheEngineStateAndADeclinedStopKeepsTheWindow()
		{
			string root = TestFiles.NewDirectory();
			using (frmMain main = new frmMain())
			using (frmProcessingStatus status = Start(main, NewScan(root, "a"), NewScan(root, "b")))
			{
				// The engine is read only once it exists and is Running, so Pause acts on a
				// running engine.
				WaitFor(() => Engine(status) != null && Engine(status).CurrentState == TMSBEngineState.Running);
				TMSBEngine engine = Engine(status);

				Find<Button>(status, "btnPause").PerformClick();
				Assert.Equal(TMSBEngineState.Paused, engine.CurrentState);
				// Closing the window, then declining the stop it asks for, keeps both.
				AnswerMessageBox(DialogResult.Yes, DialogResult.No);
				status.Close();
				// The window is not disposed, which shows the close was cancelled.
				Assert.False(status.IsDisposed);
				Assert.Equal(TMSBEngineState.Paused, engine.CurrentState);
				Find<Button>(status, "btnResume").PerformClick();
				Assert.Equal(TMSBEngineState.Running, engine.CurrentState);
				// Stop asks for one confirmation, which is answered Yes.
				AnswerMessageBox(DialogResult.Yes);
				Find<Button>(status, "btnStop").PerformClick();

				WaitFor(() => engine.CurrentState == TMSBEngineState.Stopped);
				// A stopped directory is expected to end in Error status in the main queue, and
				// its display shows Failed.
				WaitFor(() => QueueItem(main, engine.BaseDirectory).Status == ProcessableItemStatus.Error);
				Assert.Equal(EngineStatusDisplay.EngineDisplayStatus.Failed, status.StatusDisplays.Single().DisplayStatus);
			}
		}

		[Fact]
		public void WaitingForAThreadIsShownOnTheWindowsThreadBeforeTheWindowIsShown()
		{
			// Builds the status window by hand from a controller and both monitors, without going
			// through the main window's Start.
			TMSBEngineControllerConfiguration config = TestFiles.SmallConfiguration(TestFiles.NewDirectory(), "");
			TMSBEngineController controller = new TMSBEngineController(config);
			using (frmMain main = new frmMain())
			using (frmProcessingStatus status = new frmProcessingStatus(main, new TMSBGUIEngineMonitor(controller, config.OutputLevel),
				new TMSBCommandLineEngineMonitor(controller, config.OutputLevel)))
			{
				// The engines start in the constructor, so an engine thread can report before Show.
				Label label = Find<Label>(status.StatusDisplays.Single(), "lblStatus");
				List<int> threads = new List<int>();
				label.TextChanged += delegate { threads.Add(Thread.CurrentThread.ManagedThreadId); };
				// Raises the waiting event from a separate thread, as an engine thread would, with
				// the arguments passed as given.
				Thread engine = new Thread(() => status.OnWaitingForProcessingThread(controller, new EngineManagementEventArgs(0, -1, "Waiting")));
				engine.Start();
				WaitFor(() => !engine.IsAlive && label.Text.StartsWith("Waiting For An Available Processing Thread"));

				// Every text change of the status label must have run on the test thread. The
				// handler therefore has to move the update onto the window's thread, even before
				// Show.
				Assert.Equal(new[] { Thread.CurrentThread.ManagedThreadId }, threads.Distinct());
			}
		}

		[Fact]
		public void AScriptErrorOpensTheErrorSummary()
		{
			string dir = NewScan(TestFiles.NewDirectory(), "a");
			// DaVinci can't write an image over a directory.
			Directory.CreateDirectory(Path.Combine(dir, "TMSB", "Red.png"));
			using (frmMain main = new frmMain())
			using (frmProcessingStatus status = Start(main, dir))
			{
				// The failed write is expected to surface as the error summary window; the loop
				// waits until that window opens.
				WaitFor(() => Application.OpenForms.OfType<frmErrorSummary>().Any());

				using (frmErrorSummary summary = Application.OpenForms.OfType<frmErrorSummary>().Single())
				{
					// The error text must name Red.png, the file that could not be written, and
					// the queue item ends in Error.
					Assert.Contains("Red.png", Find<TextBox>(summary, "txtErrors").Text);
				}
				Assert.Equal(ProcessableItemStatus.Error, QueueItem(main, dir).Status);
			}
		}
	}
}
