/*
 * Puts an icon in the notification area whose context menu opens the main program, toggles
 * automatic resume and pop-up notices, pauses or resumes downloads, and shuts down. Download
 * status events from MediaService become short text messages in a queue; a 500 ms timer takes one
 * message off that queue only when the single TaskbarNoticfier popup is hidden. TaskbarNoticfier
 * cuts its window shape from a bitmap, slides up from the bottom-right of the primary screen's
 * working area, stays for two seconds and slides back down, using its m_iCurrentState to tell the
 * tray icon when it is free again. The menu texts double as the stored on/off and pause/resume
 * state, so each click handler decides what to do by comparing its item's text with the resource
 * strings.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Windows.Forms;
using SettingsAndPrefs;
using UTrace = Framework.UTrace;

namespace TrayIcon
{
	/// <summary>
	/// This is the implementation of tray icon.
	/// </summary>
	public class TrayIcon : Form
	{
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Supplies the tray icon, the popup background and every menu string; the click handlers
		/// compare menu texts against strings from this same manager, so both must come from one
		/// source.
		/// </summary>
		private System.ComponentModel.ComponentResourceManager resources;
		private System.Windows.Forms.NotifyIcon notifyIcon;
		private System.Windows.Forms.ContextMenu contextMenu;
		private System.Windows.Forms.MenuItem openApp;
		/// <summary>
		/// The text of this item is its state: it reads the DISABLE string while auto resume is on
		/// and the ENABLE string while it is off.
		/// </summary>
		private System.Windows.Forms.MenuItem autoResumeDownload;
		private System.Windows.Forms.MenuItem notification;
		private System.Windows.Forms.MenuItem downloading;
		private System.Windows.Forms.MenuItem shutdownApp;
		/// <summary>
		/// Polls the popup's state every 500 ms and runs Start(); while notices are off it is
		/// disabled, so anything already queued waits until notices are turned on again.
		/// </summary>
		private System.Windows.Forms.Timer checkPopupStateTimer1;

		/// <summary>
		/// A single popup window is reused for every message, which is why messages must wait in
		/// m_strMsgQueue.
		/// </summary>
		private TaskbarNoticfier m_TaskbarNoticfier;
		/// <summary>
		/// Filled by SetMessage from download events and drained one message per free popup by
		/// CycleThread.
		/// </summary>
		private Queue<string> m_strMsgQueue;	// the queue for downloading message.
		/// <summary>
		/// Mirrors MediaManagerSettings.NotifyEnabled; DownloadManager_DownloadUpdate reads it to
		/// decide whether to queue anything at all.
		/// </summary>
		private bool m_bNotice;

		/// <summary>
		/// Constructor
		/// </summary>
		public TrayIcon()
		{
			// Must run first: it creates resources, the menu items and the timer used below, and
			// leaves the auto resume and notification texts empty for this constructor to fill in.
			InitializeComponent();

			// Registering MediaManager event
			MediaManager.MediaService.Instance.DownloadUpdate += new MediaManager.DownloadUpdateEventHandler(this.DownloadManager_DownloadUpdate);

            m_TaskbarNoticfier = new TaskbarNoticfier();
			// Pixels of the background bitmap that are exactly opaque black are cut out of the
			// popup's window shape.
			m_TaskbarNoticfier.SetBackGroundBitmap((Bitmap)resources.GetObject("desktopalert"), Color.FromArgb(0, 0, 0));
			m_strMsgQueue = new Queue<string>();

			// Sets the starting text from the saved setting, because the click handler reads the
			// text back as the current state.
			if(MediaManagerSettings.AutoResumeDownload)
			{
				this.autoResumeDownload.Text = resources.GetString("DISABLE_AUTO_RESUME_DOWNLOAD");
			}
			else
			{
				this.autoResumeDownload.Text = resources.GetString("ENABLE_AUTO_RESUME_DOWNLOAD");
			}

			if(MediaManagerSettings.NotifyEnabled)
			{
				this.notification.Text = resources.GetString("DISABLE_NOTIFICATION");			
				this.m_bNotice = true;
				// Overrides the Enabled = true set in InitializeComponent, so the popup timer only
				// runs when notices are on.
				checkPopupStateTimer1.Enabled =true;
			}
			else
			{
				this.notification.Text = resources.GetString("ENABLE_NOTIFICATION");
				this.m_bNotice = false;
				checkPopupStateTimer1.Enabled = false;
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void menuItem_Show()
		{
			// Runs each time the menu opens, so the Downloading item always reflects the current
			// count and state.
			int count = MediaManager.MediaService.Instance.GetDownloadCount();

			// list all information if there is no download task
			if(count == 0)
			{
				// With no download tasks there is nothing to pause or resume, so the item is
				// hidden.
				this.downloading.Visible = false;
			}

			// list all information other than resume all downloads
			if (count > 0)
			{
				this.downloading.Visible = true;

				// The status is downloading, displaying "Pause download"
				if (MediaManager.MediaService.Instance.IsDownloading())
				{
					// The text set here is what downloading_Click compares against to pick between
					// StartDownload and StopDownload.
					this.downloading.Text = resources.GetString("PAUSE_DOWNLOAD");
				}
				else	// displaying "Resume download"
				{
					this.downloading.Text = resources.GetString("RESUME_DOWNLOAD");
				}
			}
		}

		#region Context menu control

		/// <summary>
		/// The event handler of "Open XXX"
		/// </summary>
		/// <param name="sender">The sender of event</param>
		/// <param name="e">The parameters of event</param>
		private void openApp_Click(object sender, System.EventArgs e)
		{
			UTrace.TraceOut.Info("Open APP...");			
			string strInstallPath;
			
			// Nothing happens when no file exists at the install path; only a Win32Exception from
			// starting the process is caught and logged.
			strInstallPath = Settings.InstallPath;
			
			if(File.Exists(strInstallPath))
			{
				try
				{
					System.Diagnostics.Process.Start(strInstallPath);
				}
				catch(Win32Exception ex)
				{
					UTrace.TraceOut.Critical(ex);
				}
			}
		}




		/// <summary>
		/// Set the message in the tail of queue, then consume this message by ShowMessage().
		/// </summary>
		/// <param name="strMsg">Message content</param>
		private void SetMessage(string strMsg)
		{
			UTrace.TraceOut.Info("Set Message for TrayIcon.");

			string strTempMsg;
			// Long messages are cut to fit the popup: a 90-character message becomes its first 80
			// characters plus "...", 83 in all, while an 85-character message is kept whole.
			if(strMsg.Length > 85)
			{
				strTempMsg = strMsg.Substring(0, 80) + "...";
			}
			else
			{
				strTempMsg = strMsg;
			}

			// Add the message to the message queue
			lock(m_strMsgQueue) m_strMsgQueue.Enqueue(strTempMsg);
		}

		/// <summary>
		/// showing all messages in message queue.
		/// </summary>
		private void Start()
		{
			// Shows at most one message per call. With two queued messages and a hidden popup, the
			// first pass dequeues one and starts the popup, which is then no longer Hide, so the
			// second pass returns false and the loop ends. An empty queue also ends the loop.
			bool bRun = true;
			while(bRun)
			{
				bRun = CycleThread();

				// if there is no item in queue, continue the cycle
				if(m_strMsgQueue.Count == 0)
				{
					bRun = false;
				}
			}
		}

		/// <summary>
		/// continunously and vernally replace the message with next message.
		/// </summary>
		private bool CycleThread()
		{
			// Returns false only when a message is waiting but the popup is still busy; otherwise
			// it returns true, after showing the next message if there was one.
			if(m_strMsgQueue.Count > 0)
			{
				if(m_TaskbarNoticfier.m_iCurrentState != PopupState.Hide)
				{
					return false;
				}

				// The text is set before the popup starts, so its first paint already draws the
				// new message.
				lock(m_strMsgQueue) m_TaskbarNoticfier.m_strContentText = m_strMsgQueue.Dequeue();
				m_TaskbarNoticfier.ShowTaskbarNoticfier();
			}
			return true;
		}

		/// <summary>
		/// The event handler of  "auto resume download enable/disable" context menu 
		/// </summary>
		/// <param name="sender">The sender of event</param>
		/// <param name="e">The parameters of event</param>
		private void autoResumeDownload_Click(object sender, System.EventArgs e)
		{
			// Turn on auto resume function of download
			if(autoResumeDownload.Text == resources.GetString("ENABLE_AUTO_RESUME_DOWNLOAD"))
			{
				// Writes the setting first and then swaps the text, so the next click takes the
				// other branch; a text that matches neither string does nothing.
				MediaManagerSettings.AutoResumeDownload = true;
				this.autoResumeDownload.Text = resources.GetString("DISABLE_AUTO_RESUME_DOWNLOAD");

				UTrace.TraceOut.Info("Enable auto resume the download.");
			}
			else if(autoResumeDownload.Text == resources.GetString("DISABLE_AUTO_RESUME_DOWNLOAD"))
			{
				MediaManagerSettings.AutoResumeDownload = false;
				this.autoResumeDownload.Text = resources.GetString("ENABLE_AUTO_RESUME_DOWNLOAD");

				UTrace.TraceOut.Info("Disable auto resume the download.");
			}
		}

		/// <summary>
		/// The event handler of "notification enable/disable" context menu 
		/// </summary>
		/// <param name="sender">The sender of event</param>
		/// <param name="e">The parameters of event</param>
		private void notification_Click(object sender, System.EventArgs e)
		{
			// Turn on popping notice
			if(notification.Text == resources.GetString("ENABLE_NOTIFICATION"))
			{
				MediaManagerSettings.NotifyEnabled = true;
				this.m_bNotice = true;

				// Starts polling so that messages queued from now on get shown.
				checkPopupStateTimer1.Enabled = true;

				this.notification.Text = resources.GetString("DISABLE_NOTIFICATION");

				UTrace.TraceOut.Info("Enable popup message.");
			}
			else if(notification.Text == resources.GetString("DISABLE_NOTIFICATION"))
			{
				MediaManagerSettings.NotifyEnabled = false;
				this.m_bNotice = false;

				// Stops polling; DownloadManager_DownloadUpdate also stops queueing because
				// m_bNotice is now false.
				checkPopupStateTimer1.Enabled = false;
				this.notification.Text = resources.GetString("ENABLE_NOTIFICATION");

				UTrace.TraceOut.Info("Disable popup message.");
			}
		}
		
		/// <summary>
		/// The event handler of "downloading" context menu 
		/// </summary>
		/// <param name="sender">The sender of event</param>
		/// <param name="e">The parameters of event</param>
		private void downloading_Click(object sender, System.EventArgs e)
		{
			// The item's text, set by menuItem_Show or by the previous click, decides whether this
			// click resumes or pauses.
			if(this.downloading.Text == resources.GetString("RESUME_DOWNLOAD"))
			{
				this.downloading.Text = resources.GetString("PAUSE_DOWNLOAD");
				MediaManager.MediaService.Instance.StartDownload();
				UTrace.TraceOut.Info("Resume downloading...");
			}
			else if(this.downloading.Text == resources.GetString("PAUSE_DOWNLOAD"))
			{
				this.downloading.Text = resources.GetString("RESUME_DOWNLOAD");
				MediaManager.MediaService.Instance.StopDownload();
				UTrace.TraceOut.Info("Pause downloading...");
			}
		}

		/// <summary>
		/// The event handler of "Shutdown" context menu 
		/// </summary>
		/// <param name="sender">The sender of event</param>
		/// <param name="e">The parameters of event</param>
		private void shutdownApp_Click(object sender, System.EventArgs e)
		{
			UTrace.TraceOut.Info("Exit...");
			string strInstallPath;
			
			strInstallPath = Settings.InstallPath;
			
			if(File.Exists(strInstallPath))
			{
				// When this process has the same name as the installed program, the tray runs
				// inside that program, so the program is started again with "-close" to shut it
				// down; otherwise this process stops any running download and exits on its own.
				if(System.Diagnostics.Process.GetCurrentProcess().ProcessName == Path.GetFileNameWithoutExtension(strInstallPath))
				{
					// Shut down whole Program
					try
					{
						System.Diagnostics.Process.Start(strInstallPath, "-close");
					}
					catch(Win32Exception ex)
					{
						UTrace.TraceOut.Critical(ex);
					}
				}
				else
				{
					// Downloads are stopped before Application.Exit so that no download is left
					// running as the process ends.
					if(MediaManager.MediaService.Instance.IsDownloading())
					{
						// When downloading, stop downloading
						MediaManager.MediaService.Instance.StopDownload();
					}

					// Shut down this program
					Application.Exit();
				}
			}
		}

		/// <summary>
		/// refresh the notice message of every status change.
		/// </summary>
		/// <param name="e">The Argument of Download Update Event</param>
		private void DownloadManager_DownloadUpdate(MediaManager.DownloadUpdateArgs e)
		{
			// Only when the m_bNotice is true and this item is not retrying, the notification function is enable.
			if(m_bNotice && !e.Item.IsRetrying) 
			{
				// There are four possibilities
				//
				// 1. DownloadState == EDownloadStatus.Downloaded
				// 2. DownloadState == EDownloadStatus.Downloading
				// 3. DownloadState == EDownloadStatus.Stop
				// 4. WatchSecondsLeft == 0 && LastWatchSecondsLeft > 0 if Device is a portable device

				// In case I.
				if(e.Item.DownloadState == MediaManager.EDownloadStatus.Downloaded ||
					e.Item.DownloadState == MediaManager.EDownloadStatus.Downloading ||
					e.Item.DownloadState == MediaManager.EDownloadStatus.Stop ||
					(e.Item.LastWatchSecondsLeft > 0 && e.Item.WatchSecondsLeft == 0))
				{
					// A notice needs both the title from the metadata and the device from the
					// content; if either lookup returns null the event is dropped without a
					// message.
					MediaManager.Metadata metadata = MediaManager.MediaService.Instance.GetMetadata(e.Item.ContentId);
					if(metadata==null)
					{
						return;
					}

					MediaManager.Content content = MediaManager.MediaService.Instance.GetContent(e.Item.ContentId);
					if(content==null)
					{
						return;
					}

					// Display Message
					if(e.Item.DownloadState == MediaManager.EDownloadStatus.Downloaded)
					{
						// case I. the status is finish downloading.
						this.SetMessage(this.resources.GetString("FINISH_DOWNLOAD") + metadata.TitleName);
					}

					// This case can match together with one of the DownloadState cases, so one
					// event may queue two messages. The outer test lets the watch-time condition
					// through for every device, but only a Portable device gets the BEGIN_WATCH
					// message.
					if(content.Device == MediaManager.EDevice.Portable && e.Item.LastWatchSecondsLeft > 0 && e.Item.WatchSecondsLeft == 0)
					{
						// case II. the status is expired when connect to portable.
						this.SetMessage(this.resources.GetString("BEGIN_WATCH") + metadata.TitleName);
					}

					if(e.Item.DownloadState == MediaManager.EDownloadStatus.Downloading)
					{
						// case III. the status is begining downloading.
						this.SetMessage(this.resources.GetString("START_DOWNLOAD") + metadata.TitleName);
					}

					if(e.Item.DownloadState == MediaManager.EDownloadStatus.Stop)
					{
						// case IV. the status is stopping downloading.
						this.SetMessage(this.resources.GetString("STOP_DOWNLOAD") + metadata.TitleName);
					}
				}
			}
		}

		/// <summary>
		/// The event handler of timer of popup state, if current state is Hide, start message showing cycle.
		/// </summary>
		/// <param name="sender">The sender of event</param>
		/// <param name="e">The parameters of event</param>
		private void CheckPopupStateTimer1_Tick(object sender, System.EventArgs e)
		{
			// Checked again here so that a message cycle is never started while the popup is
			// sliding or showing.
			if(m_TaskbarNoticfier.m_iCurrentState == PopupState.Hide)
			{
				// Start a message cycle.
				Start();
			}
		}

		/// <summary>
		/// The event handler of context menu pop up.
		/// </summary>
		/// <param name="sender">The sender of event</param>
		/// <param name="e">The parameters of event</param>
		private void contextMenu_Popup(object sender, System.EventArgs e)
		{
			// update the submenu
			menuItem_Show();
		}	

		/// <summary>
		/// Set the items on the context menu
		/// </summary>
		public void SetContentMenu()
		{
			// Set the subMenus
			this.contextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						this.openApp,
																						this.autoResumeDownload,
																						this.notification,
                                                                                        this.downloading,
																						this.shutdownApp
																					});

			// Until this method is called the icon's menu is empty and menuItem_Show never runs;
			// the constructor does not call it.
			this.contextMenu.Popup += new System.EventHandler(this.contextMenu_Popup);
		}

		/// <summary>
		/// Initialize the resource for this form
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.resources = new System.ComponentModel.ComponentResourceManager(typeof(TrayIcon));
			this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
			this.contextMenu = new System.Windows.Forms.ContextMenu();

			this.openApp = new System.Windows.Forms.MenuItem();
			this.autoResumeDownload = new System.Windows.Forms.MenuItem();
			this.notification = new System.Windows.Forms.MenuItem();
            this.downloading = new System.Windows.Forms.MenuItem();
			this.shutdownApp = new System.Windows.Forms.MenuItem();
			this.checkPopupStateTimer1 = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();

			// 
			// notifyIcon
			// 			
			this.notifyIcon.ContextMenu = this.contextMenu;
			this.notifyIcon.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon.Icon")));
			this.notifyIcon.Visible = true;
			this.notifyIcon.Text =this.resources.GetString("APP_NAME");
			this.notifyIcon.DoubleClick += new System.EventHandler(this.openApp_Click);

			// 
			// context menu
			// 
			// 
			// openApp
			// 
			this.openApp.Index = 0;
			this.openApp.Text = "Open " + this.resources.GetString("APP_NAME");
			this.openApp.Click += new System.EventHandler(this.openApp_Click);

			// 
			// autoResumeDownload
			// 
			this.autoResumeDownload.Index = 1;
			this.autoResumeDownload.Text = "";
			this.autoResumeDownload.Click += new System.EventHandler(this.autoResumeDownload_Click);

			// 
			// notification
			// 
			this.notification.Index = 2;
			this.notification.Text = "";
			this.notification.Click += new System.EventHandler(this.notification_Click);
			// 
			// downloading
			// 
			this.downloading.Index = 3;
			this.downloading.Text = "Downloading...";
			this.downloading.Click += new System.EventHandler(this.downloading_Click);
	
			// 
			// shutdownApp
			// 
			this.shutdownApp.Index = 4;
			this.shutdownApp.Text = "Shutdown " + this.resources.GetString("APP_NAME");
			this.shutdownApp.Click += new System.EventHandler(this.shutdownApp_Click);

			this.checkPopupStateTimer1.Interval = 500;
			this.checkPopupStateTimer1.Enabled = true;
			this.checkPopupStateTimer1.Start();

			this.checkPopupStateTimer1.Tick += new System.EventHandler(this.CheckPopupStateTimer1_Tick);
			
			// 
			// TrayIcon
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(284, 262);
			this.Name = resources.GetString("APP_NAME");
			this.ShowInTaskbar = false;
			this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
			this.ResumeLayout(false);
		}
		#endregion
	
		#endregion
	}
	/// <summary>
	/// Popup state type
	/// </summary>
	public enum PopupState 
	{ 
		/// <summary>
		/// Hide state
		/// </summary>
		Hide =0, 
		/// <summary>
		/// UpToShow state
		/// </summary>
		UpToShow, 
		/// <summary>
		/// Showing state
		/// </summary>
		Showing, 
		/// <summary>
		/// DownToHide state
		/// </summary>
		DownToHide
	}

	/// <summary>
	/// A borderless, topmost window without a taskbar button, shaped by a bitmap, that slides up
	/// from the bottom-right corner of the primary screen's working area, stays, and slides back
	/// down. The state moves Hide → UpToShow → Showing → DownToHide → Hide, driven by ShowingTimer
	/// for motion and StopTimer for the pause.
	/// </summary>
	public class TaskbarNoticfier : System.Windows.Forms.Form
	{
		#region Class properties
		/// <summary>
		/// Show message content
		/// </summary>
		public string				m_strContentText;
										
		/// <summary>
		/// Popup message content area's rectangle
		/// </summary>
		public Rectangle			m_recContentRectangle;
										
		/// <summary>
		/// Popup message current state
		/// </summary>
		public PopupState			m_iCurrentState;
										
		/// <summary>
		/// Popup message shown in the bottom of screen, this value indicates the shown height 
		/// </summary>
		private int					m_iSavedTop;
		
		/// <summary>
		/// Height of background JPG
		/// </summary>
		private int					m_iBitMapHeight;

		#endregion

		#region Variables defined by designer
		private System.ComponentModel.IContainer components;
		private System.ComponentModel.ComponentResourceManager resources;
		/// <summary>
		/// Drives both the upward and the downward slide, moving the window by m_iIntervalValue
		/// pixels per tick.
		/// </summary>
		private System.Windows.Forms.Timer ShowingTimer;
		/// <summary>
		/// A one-shot timer that sets the two-second showing pause between the two slides.
		/// </summary>
		private System.Windows.Forms.Timer StopTimer;
		#endregion Variables defined by designer

		#region Variables defined by me
		/// <summary>
		/// Saved background bitmap
		/// </summary>
		public Bitmap						m_backGroundBitmap;
		
		/// <summary>
		/// The area in workarea
		/// </summary>
		public Rectangle					m_recWorkAreaRectangle;
		
		/// <summary>
		/// Color of popup message title				
		/// </summary>
		private Color						m_contentColor = Color.FromArgb(255, 255, 255);
		
		/// <summary>
		/// Size of popup message title
		/// </summary>
		private Font						m_contentFont = new Font("Arial", 12, FontStyle.Regular, GraphicsUnit.Pixel);
		
		/// <summary>
		/// Current popup message height
		/// </summary>
		private int							m_iCurrentTop = 1;
		
		/// <summary>
		/// Auto popup value like plus
		/// </summary>
		private int							m_iIntervalValue = 8;
		
		#region Win API
		/// <summary>
		/// Shows the window through the Win32 call with a fixed show command instead of through
		/// Form.Show.
		/// </summary>
		[DllImport("user32.dll")]
		public static extern
			bool ShowWindow(IntPtr hWnd, int nComShow);
		#endregion
		#endregion

		#region Constructor, Destructor
		/// <summary>
		/// SetBackGroundBitmap must be called before the first show or paint, because it sets the
		/// size, shape, m_iBitMapHeight and the bitmap that OnPaintBackground draws.
		/// </summary>
		public TaskbarNoticfier()
		{
			InitializeComponent();
		}
		#endregion

		#region Class Method

		/// <summary>
		/// Set the background bitmap for the popup message.
		/// </summary>
		/// <param name="image">An bitmap</param>
		/// <param name="transparencyColor">The color of transparency</param>
		public void SetBackGroundBitmap(Image image, Color transparencyColor)
		{
			// Save backGround bitmap
			m_backGroundBitmap = new Bitmap(image);

			// The form takes the bitmap's size; the slide code changes only its height and
			// position afterwards.
			this.Width = m_backGroundBitmap.Width;
			this.Height = m_backGroundBitmap.Height;
			m_iBitMapHeight = m_backGroundBitmap.Height;
			// Text is centred within the whole bitmap area.
			m_recContentRectangle = new Rectangle(0, 0, this.Width, this.Height);

			// Only pixels that differ from transparencyColor stay part of the window.
			this.Region = BitmapToRegion(m_backGroundBitmap, transparencyColor);
		}

		/// <summary>
		/// Convert bitmap into region, make it cut the area other than bitmap
		/// </summary>
		/// <param name="bitmap">Content bitmap</param>
		/// <param name="transparencyColor">The color of transparency</param>
		private System.Drawing.Region BitmapToRegion(Bitmap bitmap, Color transparencyColor)
		{
			if (bitmap == null)
			{
				UTrace.TraceOut.Info("Bitmap", "Bitmap cannot be null!");
			}

			// Convert bitmap into region
			
			// GraphicsPath describes a path. A path consists of a series of line or curve segments. 
			// With a GraphicsPath object, you can draw a series of primitives and combine them into 
			// a single shape.
			
			//
			// Start converting
			//

			// Get the height and width of bitmap
			int h = bitmap.Height;
			// Builds the shape row by row from horizontal runs of kept pixels, each added as a
			// rectangle one pixel high.
			int w = bitmap.Width;

			// Create a graphical path
			GraphicsPath gp = new GraphicsPath();

			for (int i=0; i<h; i++)
			{				
				for (int j=0; j<w; j++)
				{					
					// Color comparison here matches only an exact ARGB value, so a pixel that is
					// nearly black still counts as kept.
					if (bitmap.GetPixel(j, i) != transparencyColor)
					{							
						int x0 = j;						
						// Extends the run to the first transparent pixel or the row end; for
						// example, kept pixels at x = 2..5 give the rectangle (2, i, 4, 1). The
						// outer loop's j++ then steps over that transparent pixel, which is
						// correct because it is not part of any run.
						while(j<w && bitmap.GetPixel(j, i) != transparencyColor)
						{
							j++;
						}

						// Add rectangle mode in graphical path
						gp.AddRectangle(new Rectangle(x0, i, j-x0, 1));
					}
				}
			}
			
			// Create region
			Region region = new Region(gp);
			// The Region copies the path's geometry, so the path can be disposed before the region
			// is returned.
			gp.Dispose();
			return region;
	
		}

		/// <summary>
		/// Draw text on popup message
		/// </summary>
		protected void DrawText(Graphics grfx)
		{
			// A null or empty message leaves only the background drawn.
			if (m_strContentText != null && m_strContentText.Length != 0)
			{
				StringFormat strFmt = new StringFormat();
			
				strFmt.Alignment = StringAlignment.Center;
				strFmt.LineAlignment = StringAlignment.Center;
				strFmt.FormatFlags = StringFormatFlags.MeasureTrailingSpaces;
				strFmt.Trimming = StringTrimming.Word;

				SolidBrush brush = new SolidBrush(m_contentColor);

				// Text that does not fit the rectangle is cut at a word boundary.
				grfx.DrawString(m_strContentText, m_contentFont, brush, m_recContentRectangle, strFmt);
				brush.Dispose();
				strFmt.Dispose();
			}
		
		}

		/// <summary>
		/// Override system OnPaintBackground method
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
			Graphics grfxWindow = e.Graphics;

			// Set page unit by pixel
			grfxWindow.PageUnit = GraphicsUnit.Pixel;

			// Draw text on the background
			Graphics grWindowBackground = null;
			// The background and text are composed in an off-screen bitmap and copied to the
			// window in a single draw.
			Bitmap	dib = new Bitmap(m_backGroundBitmap.Width, m_backGroundBitmap.Height);
			try
			{
				grWindowBackground = Graphics.FromImage(dib);

				if (m_backGroundBitmap != null)
				{
					grWindowBackground.DrawImage(m_backGroundBitmap, 0, 0, m_backGroundBitmap.Width, m_backGroundBitmap.Height);			
				}

				DrawText(grWindowBackground);

				// Both are disposed in the finally block even when drawing throws.
				grfxWindow.DrawImage(dib, 0, 0);
			}
			finally
			{
				if (grWindowBackground != null)
				{
					grWindowBackground.Dispose();
				}
				if (dib != null)
				{
					dib.Dispose();
				}
			}
		}



		#region Show Taskbar Noticfier

		/// <summary>
		/// show the taskbar noticfier
		/// </summary>
		public void ShowTaskbarNoticfier()
		{		
			// Get working area
			m_recWorkAreaRectangle = Screen.PrimaryScreen.WorkingArea;

			// Current height = Working Area.Bottom - Notice's height
			m_iSavedTop = m_recWorkAreaRectangle.Bottom - m_iBitMapHeight;

			// Starts as a strip m_iCurrentTop pixels high at the bottom-right corner of the
			// working area. m_iSavedTop is the Top the window would have at the full bitmap
			// height, for example 1040 - 100 = 940 for a 1040-pixel working area and a 100-pixel
			// bitmap.
			this.SetBounds(m_recWorkAreaRectangle.Right - this.Width, 
							m_recWorkAreaRectangle.Bottom - m_iCurrentTop, 
							this.Width, 
							m_iCurrentTop);
			
			// Moving off Hide is what makes TrayIcon's CycleThread and timer wait until this
			// message has finished.
			m_iCurrentState = PopupState.UpToShow;

			// The slide itself happens in ShowingTimer_Tick; this method only places the first
			// strip and starts the motion.
			this.ShowingTimer.Enabled = true;

			ShowWindow(this.Handle, 4);
		}
		#endregion
			
		#region Timer's Event
		private void ShowingTimer_Tick(object sender, System.EventArgs e)
		{
			// Each upward tick shows the current height and then grows it by 8 pixels. With
			// m_iSavedTop 940, a working area of 1040 and a start of 1: heights 1, 9, ..., 97,
			// then 105 passes the test 940 >= 1040 - 105, so the height is set back to 97 and the
			// window stops there.
			if (m_iCurrentState == PopupState.UpToShow)
			{
				this.SetBounds(m_recWorkAreaRectangle.Right - this.Width, 
								m_recWorkAreaRectangle.Bottom - m_iCurrentTop, 
								this.Width, 
								m_iCurrentTop);

				m_iCurrentTop = m_iCurrentTop + m_iIntervalValue;
				if (m_iSavedTop >= m_recWorkAreaRectangle.Bottom - m_iCurrentTop)
				{
					// reset current top
					m_iCurrentTop = m_iCurrentTop - m_iIntervalValue;

					// shutdown timer
					ShowingTimer.Enabled = false;

					// change current state
					m_iCurrentState = PopupState.Showing;

					// Waiting 2 seconds since Showing, change current state to downtohide
					StopTimer.Interval = 2000;
					// StopTimer_Tick starts the downward slide after this two-second pause.
					StopTimer.Enabled = true;
				}
			}
			else if (m_iCurrentState == PopupState.DownToHide)
			{
				this.SetBounds(m_recWorkAreaRectangle.Right - this.Width, 
								m_recWorkAreaRectangle.Bottom - m_iCurrentTop, 
								this.Width, 
								m_iCurrentTop);
				// Each downward tick shrinks the visible height by 8, so Top moves down until it
				// reaches the bottom of the working area.
				m_iCurrentTop = m_iCurrentTop - m_iIntervalValue;
				// Once the window is fully below the working area it is hidden, the state returns
				// to Hide, and the next show starts growing from a height of 0.
				if (this.Top >= m_recWorkAreaRectangle.Bottom)
				{
					// shutdown timer
					ShowingTimer.Enabled = false;

					// hide the window
					this.Hide();
					
					// change current state
					m_iCurrentState = PopupState.Hide;

					// reset current top
					m_iCurrentTop = 0;
				}
			}

		}

		/// <summary>
		/// Disabling itself first makes this a single delayed step; the same ShowingTimer then runs
		/// the downward branch.
		/// </summary>
		private void StopTimer_Tick(object sender, System.EventArgs e)
		{
			// Stop timer
			StopTimer.Enabled = false;

			// change current state
			m_iCurrentState = PopupState.DownToHide;

			// start showing timer
			ShowingTimer.Enabled = true;
		}
		#endregion	// Timer's Event
		
		#endregion


		#region Windows Form Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Both timers were created with components, so disposing components also disposes
			// them.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Initialize the resource for this form
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();		
			this.resources = new System.ComponentModel.ComponentResourceManager(typeof(TaskbarNoticfier));

            this.ShowingTimer = new System.Windows.Forms.Timer(this.components);			
			this.StopTimer = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();

			this.ShowingTimer.Tick += new System.EventHandler(this.ShowingTimer_Tick);
			this.StopTimer.Tick+=new EventHandler(this.StopTimer_Tick);		
			
			// 
			// TaskbarNoticfier
			// 
			this.ClientSize = new System.Drawing.Size(284, 262);
			this.Name = "TaskbarNoticfier";
			this.ShowInTaskbar = false;
			this.TopMost = true;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.WindowState = System.Windows.Forms.FormWindowState.Minimized;

			this.ResumeLayout(false);
		}
		#endregion

	}
}
