// Stand-in for AutoCAD: the ribbon, kept in memory (nothing is drawn).
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Autodesk.Windows
{
    public static class ComponentManager
    {
        /// <summary>
        /// The ribbon exists from the start here.
        /// </summary>
        public static RibbonControl Ribbon { get; } = new RibbonControl();

#pragma warning disable CS0067 // Nothing here initializes ribbon items, so the event is never raised.
        public static event EventHandler<RibbonItemEventArgs> ItemInitialized;
#pragma warning restore CS0067
    }

    public class RibbonItemEventArgs : EventArgs
    {
        /// <summary>
        /// Has no setter here, so it is always null. In AutoCAD, the event arguments carry the
        /// ribbon item that was initialized.
        /// </summary>
        public RibbonItem Item { get; }
    }

    public class RibbonControl
    {
        public RibbonTab ActiveTab { get; set; }
        public List<RibbonTab> Tabs { get; } = new List<RibbonTab>();
    }

    public class RibbonTab
    {
        public string Name { get; set; }
        public string Title { get; set; }
        public string Id { get; set; }
        public bool IsActive { get; set; }
        public List<RibbonPanel> Panels { get; } = new List<RibbonPanel>();
    }

    public class RibbonPanel
    {
        public RibbonPanelSource Source { get; set; }
        public bool IsVisible { get; set; }
    }

    public class RibbonPanelSource
    {
        public string Title { get; set; }
        public List<RibbonItem> Items { get; } = new List<RibbonItem>();
    }

    public enum RibbonItemSize
    {
        /// <summary>
        /// Large is the only member here, while AutoCAD's enum also has Standard.
        /// </summary>
        Large
    }

    public class RibbonItem
    {
        public string Name { get; set; }
        public string Text { get; set; }
    }

    public class RibbonToolTip
    {
        public string Title { get; set; }
        public object Content { get; set; }
        public object ExpandedContent { get; set; }
        public ImageSource ExpandedImage { get; set; }
        public bool IsHelpEnabled { get; set; }
    }

    public class RibbonButton : RibbonItem
    {
        public object CommandParameter { get; set; }
        public string Description { get; set; }
        public bool ShowText { get; set; }
        public bool ShowImage { get; set; }
        public ImageSource LargeImage { get; set; }
        public ImageSource Image { get; set; }
        public string KeyTip { get; set; }
        public RibbonItemSize Size { get; set; }
        public Orientation Orientation { get; set; }
        public ICommand CommandHandler { get; set; }
        public object ToolTip { get; set; }
        public bool IsToolTipEnabled { get; set; }
    }

    /// <summary>
    /// A button that opens a list of buttons.
    /// </summary>
    public class RibbonSplitButton : RibbonButton
    {
        public bool IsSplit { get; set; }
        public List<RibbonItem> Items { get; } = new List<RibbonItem>();
    }
}
