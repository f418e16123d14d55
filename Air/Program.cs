/*
 * Builds the whole application in code. It creates the Application, installs a dispatcher
 * synchronization context, forces the event container into being and makes a CustomWindow the main
 * window. Only if licensing Start succeeds does it add a menu above a SingleImageView. Menu items
 * either run actions directly or bind their command, enabled state and header by path to the
 * viewer's DataContext. Open, Add, drops and files named at startup all pass through Report, which
 * awaits the import and shows one message naming the files that failed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;
using Air.ImageView.Views;
using Air.UI.Controls;
using Common.ImageLoader;
using Common.ImageLogic.ImageLogics.ImageContainer;
using Common.Infrastructure;
using Common.Infrastructure.Events;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Tools;
using Common.Licensing.Models;
using Common.Localization;
using Common.MessageDialog;
using Common.Plugin;
using Common.Settings;

namespace Air
{
    /// <summary>
    /// Starts the program: the licence check, then the main window with the viewer and its menu.
    /// Files named on the command line are opened.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            // With OnMainWindowClose, the application ends when the window set as MainWindow
            // closes, even if dialogs are still open.
            var app = new Application { ShutdownMode = ShutdownMode.OnMainWindowClose };
            // The event container is made here, on the UI thread, so UIThread subscribers run on it.
            SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext());
            // Reading the property and discarding the result is enough to create the instance at
            // this point.
            _ = EventContainer.EventInstance;
            var window = new CustomWindow { Title = AppTools.GetName(), Width = 1200, Height = 800, AllowDrop = true };
            app.MainWindow = window;

            // On a failed start the application shuts down before Run, so the window is never
            // shown.
            if (!LicensingModel.Instance.Start(PluginManager.Instance.GetPluginName()))
            {
                app.Shutdown();
                return;
            }

            var view = new SingleImageView();
            var dock = new DockPanel();
            // Sharing the viewer's DataContext lets the path bindings of the bound items resolve
            // against the viewer's model.
            var menu = new Menu { DataContext = view.DataContext };
            DockPanel.SetDock(menu, Dock.Top);
            menu.Items.Add(NewItem("Open...", () => Import(files => Importer.Instance.AddResetImagesOnButton(files))));
            menu.Items.Add(NewItem("Add...", () => Import(files => Importer.Instance.AddImagesOnHeader(files))));
            menu.Items.Add(NewItem("Sample image", () => Report(Importer.Instance.AddSampleImages())));
            menu.Items.Add(NewItem("Next photo", SelectNextImage));
            menu.Items.Add(NewItem("MenuViewModel.LensCorrectionTitle", "MenuViewModel.LensCorrectionCommand", "MenuViewModel.IsLensCorrectionEnabled"));
            // The two-path overload binds only the command and the enabled state, so the header is
            // set here as translated text.
            MenuItem applyToAll = NewItem("MenuViewModel.ApplyToAllCommand", "IsApplyToAllVisibile");
            applyToAll.Header = "Apply to All".Translate();
            menu.Items.Add(applyToAll);
            menu.Items.Add(NewItem("Help", LicensingModel.Instance.ShowHelp));
            menu.Items.Add(NewItem("Support", LicensingModel.Instance.ShowSupport));
            menu.Items.Add(NewItem("Pricing plans", LicensingModel.Instance.ShowPricingPlans));
            menu.Items.Add(NewItem("Activation", LicensingModel.Instance.ShowActivation));
            dock.Children.Add(menu);
            dock.Children.Add(view);
            window.Content = dock;
            window.Drop += OnDrop;
            // Only arguments naming existing files are imported, once the window has loaded; with
            // none, an empty list is passed and Report shows nothing.
            window.Loaded += (sender, e) => Report(Importer.Instance.AddImagesOnButton(args.Where(File.Exists).ToList()));
            app.Run(window);
        }

        private static MenuItem NewItem(string header, Action onClick)
        {
            var item = new MenuItem { Header = header.Translate() };
            item.Click += (sender, e) => onClick();
            return item;
        }

        /// <summary>
        /// A menu item bound to the viewer's model: the header where given, the command, and
        /// whether it is enabled.
        /// </summary>
        private static MenuItem NewItem(string headerPath, string commandPath, string isEnabledPath)
        {
            // This reuses the two-path overload and then adds the header binding on top of it.
            MenuItem item = NewItem(commandPath, isEnabledPath);
            item.SetBinding(HeaderedItemsControl.HeaderProperty, headerPath);
            return item;
        }

        private static MenuItem NewItem(string commandPath, string isEnabledPath)
        {
            var item = new MenuItem();
            item.SetBinding(MenuItem.CommandProperty, commandPath);
            item.SetBinding(UIElement.IsEnabledProperty, isEnabledPath);
            return item;
        }

        /// <summary>
        /// Selects the photo after the selected one, the first after the last.
        /// </summary>
        private static void SelectNextImage()
        {
            List<IFullImage> images = AllImages.InstanceGet.GetAllFullImages().ToList();
            if (images.Count > 0)
            {
                // With 3 images and the third selected, (2+1)%3 gives 0, which wraps to the first;
                // with none selected, IndexOf gives -1, so index 0 is chosen.
                AllImages.InstanceSet.SelectImage(images[(images.IndexOf(AllImages.InstanceGet.GetSelectedFullImage()) + 1) % images.Count]);
            }
        }

        private static void Import(Func<IEnumerable<string>, Task<List<string>>> import)
        {
            var dialog = new Microsoft.Win32.OpenFileDialog { Multiselect = true };
            if (dialog.ShowDialog() == true)
            {
                Report(import(dialog.FileNames));
            }
        }

        /// <summary>
        /// Dropped pictures are imported, other dropped files are added as styles.
        /// </summary>
        private static void OnDrop(object sender, DragEventArgs e)
        {
            // Drops without file data, such as dragged text, are ignored before the drop sound
            // plays.
            if (!(e.Data.GetData(DataFormats.FileDrop) is string[] files))
            {
                return;
            }
            SoundWorker.Instance.PlayDrop();
            // The split is by supported extension; indexing a lookup by a missing key returns an
            // empty sequence, so either group may be empty without an error.
            ILookup<bool, string> isImage = files.ToLookup(file => ImageFileTypes.IsSupported(Path.GetExtension(file)));
            if (isImage[false].Any())
            {
                Importer.Instance.AddStylesOnDrag(isImage[false].ToList());
            }
            if (isImage[true].Any())
            {
                Report(Importer.Instance.AddImagesOnDrag(isImage[true]));
            }
        }

        /// <summary>
        /// Tells which files could not be opened.
        /// </summary>
        private static async void Report(Task<List<string>> import)
        {
            // A null or empty result shows nothing; any other result plays a sound and lists the
            // failed files in a single message box.
            List<string> notLoaded = await import;
            if (notLoaded != null && notLoaded.Count > 0)
            {
                SoundWorker.Instance.PlayAttention();
                MessageBoxWorker.Instance.ShowMessage(Importer.Instance.GenerateErrorForNotLoadedFiles(notLoaded), "Some files could not be opened".Translate());
            }
        }
    }
}
