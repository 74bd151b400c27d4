/*
 * Builds and keeps a ribbon tab and panel in AutoCAD for a list of command data. The constructor
 * stores the customer name and list, then calls CreateRibbonPanel. That method finds or adds the
 * tab titled by the constant and a panel titled by customerName. It then adds one large button for
 * a single command, or a split button with one entry per command for two or more.
 * CreateRibbonPanel subscribes ComponentManagerItemInitialized in its finally block, so a matching
 * ribbon item that initializes later triggers a rebuild. Existing tabs, panels, split buttons and
 * buttons are looked up and reused, so a rebuild adds only what is missing.
 */
using Autodesk.Windows;
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace BelviLix.Plugins.AutoCAD
{
    public class RibbonApplication
    {
        #region Variables

        const string PluginRibbonTabTitle = "BelviLix Plugins";
        private RibbonPanel ribbonPanel;
        private RibbonSplitButton ribbonSplitButton;
        private RibbonButton ribbonButton;
        private readonly List<RibbonCommandData> commandDataList;
        /// <summary>
        /// True only while ComponentManagerItemInitialized is rebuilding; any matching
        /// ItemInitialized event raised during that rebuild is ignored instead of starting a nested
        /// rebuild.
        /// </summary>
        private bool itemEventHandling = false;
        private readonly string customerName;

        #endregion

        public RibbonApplication(
            string customerName_,
            List<RibbonCommandData> commandDataList_
        )
        {
            customerName = customerName_;
            commandDataList = commandDataList_;
            CreateRibbonPanel();
        }

        /// <summary>
        /// This is an important piece of code because when loading the application the first time, with this piece of code
        /// we can reactive the creation of the BelviLix ribbon panel to make the plugin ribbon always visible in AutoCAD.
        /// Otherwise, BelviLix ribbon panel will be deleted when the ribbon is loaded.
        /// </summary>
        private void ComponentManagerItemInitialized(object sender, RibbonItemEventArgs e)
        {
            // Because && binds tighter than ||, either a Name or a Text containing "plugin" or
            // "Magi" qualifies; for example, an item with null Name and Text "Magi tools" matches.
            if (!string.IsNullOrEmpty(e.Item.Name) && (e.Item.Name.Contains("plugin") || e.Item.Name.Contains("Magi"))
                || !string.IsNullOrEmpty(e.Item.Text) && (e.Item.Text.Contains("plugin") || e.Item.Text.Contains("Magi")))
            {
                // If there are many ribbon panels are loaded, we make sure the creation of ribbon panel is only called for one component.
                if (!itemEventHandling)
                {
                    itemEventHandling = true;
                    // If the ribbon is still null, nothing is rebuilt and the handler stays
                    // subscribed, so the next matching item tries again.
                    if (Autodesk.Windows.ComponentManager.Ribbon != null)
                    {
                        // After we have gotten ribbon if the application, we unsubscribe the event handler to avoid the creation of ribbon to be called repeatly.
                        Autodesk.Windows.ComponentManager.ItemInitialized -= ComponentManagerItemInitialized;
                        // CreateRibbonPanel subscribes this handler again in its finally block, so
                        // the removal above keeps exactly one subscription instead of adding
                        // another on each rebuild.
                        CreateRibbonPanel();
                    }
                    itemEventHandling = false;
                }
            }
        }

        private void CreateRibbonPanel()
        {
            try
            {
                if (Autodesk.Windows.ComponentManager.Ribbon != null)
                {
                    ribbonPanel = GetPluginRibbonPanel();

                    // An empty list leaves the panel in place with no buttons.
                    if (commandDataList.Count >= 2)
                    {
                        GetPluginRibbonSplitButton();

                        foreach (var curCmd in commandDataList)
                        {
                            AddButtonToRibbonSplitButton(curCmd);
                        }
                    }
                    else if (commandDataList.Count == 1)
                    {
                        GetPluginRibbonButton();
                        CreateAndAddButton();
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure in any step is reported to the user rather than thrown, and the
                // subscription below still runs.
                Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog(customerName + ": the ribbon panel could not be created." + Environment.NewLine + ex.Message);
            }
            finally
            {
                // This runs even when the ribbon was null or creation failed, which is what lets
                // the ItemInitialized handler retry later.
                Autodesk.Windows.ComponentManager.ItemInitialized += ComponentManagerItemInitialized;
            }
        }

        // Return the tab panel of plugins
        private RibbonPanel GetPluginRibbonPanel()
        {
            var ribbon_ = Autodesk.Windows.ComponentManager.Ribbon;
            // The active tab is remembered here and restored before returning, after the plugin
            // tab has been activated.
            var ribbonTab_ = ribbon_.ActiveTab;

            // This new tab is kept and added only when no existing tab carries the same title.
            var ribbonTabFound_ = new RibbonTab();

            ribbonTabFound_.Name = PluginRibbonTabTitle;
            ribbonTabFound_.Title = PluginRibbonTabTitle;
            ribbonTabFound_.Id = PluginRibbonTabTitle;

            // Check if we have already added the BelviLix tab
            bool tabExists_ = false;
            foreach (RibbonTab tab_ in ribbon_.Tabs)
            {
                if (tab_.Title == PluginRibbonTabTitle)
                {
                    ribbonTabFound_ = tab_;
                    tabExists_ = true;
                    break;
                }
            }

            // If our tab isn't there, add it
            if (false == tabExists_)
            {
                ribbon_.Tabs.Add(ribbonTabFound_);
                tabExists_ = true;
            }

            // Activate our tab
            ribbonTabFound_.IsActive = true;

            var panelSource_ = new RibbonPanelSource()
            {
                Title = this.customerName
            };
            var ribbonPanel_ = new RibbonPanel();
            ribbonPanel_.Source = panelSource_;
            bool panelExists_ = false;
            foreach (RibbonPanel panel_ in ribbonTabFound_.Panels)
            {
                // Panels are matched by their source title, so each customer name gets its own
                // panel on the shared tab.
                if (panel_.Source.Title == customerName)
                {
                    ribbonPanel_ = panel_;
                    panelExists_ = true;
                    break;
                }
            }

            // If our panel isn't there, add it
            if (false == panelExists_)
            {
                ribbonTabFound_.Panels.Add(ribbonPanel_);
                panelExists_ = true;
            }
            ribbonPanel_.IsVisible = true;

            ribbon_.ActiveTab = ribbonTab_;

            return ribbonPanel_;
        }

        private void GetPluginRibbonButton()
        {
            // Reset first so a button found by an earlier rebuild is not reused when the panel no
            // longer holds it.
            ribbonButton = null;
            foreach (var item in ribbonPanel.Source.Items)
            {
                // The match is by substring, so for the command "Export" an item named "ExportAll"
                // is picked up here.
                if (!string.IsNullOrEmpty(item.Name) && item.Name.Contains(commandDataList[0].CommandName))
                {
                    if (item is RibbonButton)
                    {
                        ribbonButton = item as RibbonButton;
                        break;
                    }
                }
            }
        }

        private void CreateAndAddButton()
        {
            // Following the example above, "ExportAll" differs from "Export", so a new button is
            // created; an exact name match is reused and nothing is added.
            if (ribbonButton == null ||
                (!String.IsNullOrEmpty(commandDataList[0].CommandName)
                && commandDataList[0].CommandName != ribbonButton.Name))
            {
                ribbonButton = CreateNewButton(commandDataList[0]);
                // Inserting at index 0 puts the single command button first in the panel.
                ribbonPanel.Source.Items.Insert(0, ribbonButton);
            }
        }

        private void GetPluginRibbonSplitButton()
        {
            // This new split button is only a candidate; it is added only if the panel has no
            // split button whose text equals customerName.
            RibbonSplitButton ribbonSplitButton_ = new RibbonSplitButton();
            ribbonSplitButton_.Text = customerName;
            ribbonSplitButton_.ShowText = true;
            ribbonSplitButton_.ShowImage = true;
            ribbonSplitButton_.IsSplit = true;
            ribbonSplitButton_.Size = RibbonItemSize.Large;

            foreach (var ribbonItem_ in ribbonPanel.Source.Items)
            {
                // Text is read without a null check, so an item in the panel with null Text makes
                // Equals throw; CreateRibbonPanel shows the exception in an alert.
                if (ribbonItem_.Text.Equals(ribbonSplitButton_.Text))
                {
                    if (ribbonItem_ is RibbonSplitButton)
                    {
                        ribbonSplitButton = ribbonItem_ as RibbonSplitButton;
                        return;
                    }
                }
            }

            ribbonPanel.Source.Items.Add(ribbonSplitButton_);
            ribbonSplitButton = ribbonSplitButton_;
        }

        private void AddButtonToRibbonSplitButton(RibbonCommandData commandData_)
        {
            // The button is built up front so its Name can be compared against existing entries;
            // it is discarded when a duplicate exists.
            var ribbonButton_ = CreateNewButton(commandData_);
            var buttonAvailable_ = false;
            foreach (var existingButton_ in ribbonSplitButton.Items)
            {
                // Entries are deduplicated by Name, which CreateNewButton sets from CommandName.
                if (existingButton_.Name.Equals(ribbonButton_.Name))
                {
                    buttonAvailable_ = true;
                    break;
                }
            }

            if (!buttonAvailable_)
            {
                ribbonSplitButton.Items.Add(ribbonButton_);
            }
        }

        private void EnableButtonTooltip(RibbonCommandData commandData_, ref RibbonButton button_)
        {
            var buttonTooltip_ = new RibbonToolTip();
            buttonTooltip_.Title = commandData_.CommandName;
            buttonTooltip_.Content = commandData_.ShortTooltip;
            buttonTooltip_.ExpandedContent = commandData_.ExpandedTooltip;
            buttonTooltip_.ExpandedImage = commandData_.TooltipImage;
            // Only the title, short text, expanded text and image are shown; the help link is
            // turned off.
            buttonTooltip_.IsHelpEnabled = false;

            button_.ToolTip = buttonTooltip_;
            button_.IsToolTipEnabled = true;
        }

        private RibbonButton CreateNewButton(RibbonCommandData commandData_)
        {
            var ribbonButton_ = new RibbonButton();
            // ExecCommand is stored as the command parameter, and the RibbonCommandHandler
            // attached below receives the button when it is clicked.
            ribbonButton_.CommandParameter = commandData_.ExecCommand;
            ribbonButton_.Text = commandData_.CommandName;
            // Name and Text both come from CommandName; this Name is what the lookup and dedupe
            // methods above compare against.
            ribbonButton_.Name = commandData_.CommandName;
            ribbonButton_.Description = commandData_.ExpandedTooltip;
            ribbonButton_.ShowText = true;
            ribbonButton_.ShowImage = true;
            ribbonButton_.LargeImage = commandData_.LargeImage;
            ribbonButton_.Image = commandData_.SmallImage;
            ribbonButton_.KeyTip = commandData_.CommandName;
            ribbonButton_.Size = RibbonItemSize.Large;
            ribbonButton_.Orientation = System.Windows.Controls.Orientation.Vertical;
            ribbonButton_.CommandHandler = new RibbonCommandHandler();

            EnableButtonTooltip(commandData_, ref ribbonButton_);

            return ribbonButton_;
        }

    }
}
