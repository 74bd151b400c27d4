/*
 * Supplies ribbon button data and routes button clicks to AutoCAD commands. RibbonCommandData
 * turns GDI+ bitmaps into WPF image sources once, at construction. RibbonCommandHandler sends the
 * button's CommandParameter text to the active drawing.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Autodesk.Windows;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Interop;
using System.Windows.Media;
using System.Runtime.InteropServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;

namespace BelviLix.Plugins.AutoCAD
{
	public class RibbonCommandData
	{
		public String ExecCommand { get; private set; }
		public String CommandName { get; private set; }
		public String ExpandedTooltip { get; private set; }
		public String ShortTooltip { get; private set; }
		public ImageSource LargeImage { get; private set; }
		public ImageSource SmallImage { get; private set; }
		public ImageSource TooltipImage { get; private set; }

		[DllImport("gdi32.dll", EntryPoint = "DeleteObject", SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		private static extern bool DeleteObject(IntPtr handleForObject);

		public RibbonCommandData(String executeCommand, String commandName, String expandedTooltip, String shortTooltip,
								 Bitmap largeImage, Bitmap smallImage, Bitmap tooltipImage)
		{
			this.ExecCommand = executeCommand;
			this.CommandName = commandName;
			this.ExpandedTooltip = expandedTooltip;
			this.ShortTooltip = shortTooltip;
			this.LargeImage = this.ToImageSource(largeImage);
			this.SmallImage = this.ToImageSource(smallImage);
			this.TooltipImage = this.ToImageSource(tooltipImage);
		}

		/// <summary>
		/// GetHbitmap creates an unmanaged GDI bitmap that the WPF image does not take over, so it
		/// is freed right after the copy. A failed delete raises Win32Exception from the last
		/// error. A null bitmap gives a null image.
		/// </summary>
		private ImageSource ToImageSource(Bitmap bitmap)
		{
			if (bitmap == null)
				return null;

			IntPtr handle = bitmap.GetHbitmap();
			ImageSource imageSource = Imaging.CreateBitmapSourceFromHBitmap(handle, IntPtr.Zero, Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());

			if (!DeleteObject(handle))
				throw new Win32Exception();

			return imageSource;
		}
	}

	public class RibbonCommandHandler : ICommand
	{
		#region Public methods

		/// <summary>
		/// CanExecute depends only on its argument, so there is no state change to report and
		/// handlers are not stored.
		/// </summary>
		public event EventHandler CanExecuteChanged
		{
			add
			{
				// don't implement!
			}
			remove
			{
				// don't implement!
			}
		}

		public bool CanExecute(Object parameter)
		{
			// Only a RibbonButton with a non-empty Name can run.
			return parameter is RibbonButton && !String.IsNullOrEmpty((parameter as RibbonButton).Name);
		}

		public void Execute(Object parameter)
		{
			Document document = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

			// With no drawing open there is no document to send the command to.
			if (parameter is RibbonButton && document != null)
			{
				RibbonButton button = (parameter as RibbonButton);
				// The trailing space ends the command text the way Enter does. The flags activate
				// the document, skip wrapping up an inactive document and turn off command echo. A
				// null CommandParameter sends just the space.
				document.SendStringToExecute(button.CommandParameter?.ToString() + " ", true, false, false);
			}

		}

		#endregion
	}
}
