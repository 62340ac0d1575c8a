/*
 * Adds F1 help to WPF elements: Filename and Keyword attached properties mark elements, and a Help
 * command binding for the whole FrameworkElement class opens the help file. The filename is
 * searched upward through visual parents, the keyword through logical parents, so both can be set
 * on a container and apply to its descendants.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace MelsaLix
{
    /// <summary>
	/// F1-fähige WPF-Hilfe anbinden
	/// Damit die F1 - Taste in einem Control  mit der Bereitstellung der Hilfedaten funktioniert, geben wir die Bereitstellung der Hilfedaten 
	/// an den Parent weiter
    /// </summary>
    public static class Help
    {
        public static readonly DependencyProperty FilenameProperty;
        public static readonly DependencyProperty KeywordProperty;

        /// <summary>
        /// Registering the binding for the FrameworkElement class lets ApplicationCommands.Help,
        /// whose default gesture is F1, reach Executed and CanExecute from any element without
        /// per-element setup.
        /// </summary>
        static Help()
        {
            FilenameProperty = DependencyProperty.RegisterAttached("Filename",
            typeof(String), typeof(Help));

            KeywordProperty = DependencyProperty.RegisterAttached("Keyword",
            typeof(String), typeof(Help));

            CommandManager.RegisterClassCommandBinding(
                typeof(FrameworkElement),
                new CommandBinding(ApplicationCommands.Help,
                new ExecutedRoutedEventHandler(Executed),
                new CanExecuteRoutedEventHandler(CanExecute)));
        }

        public static String GetFilename(DependencyObject d)
        {
            return (String)d.GetValue(FilenameProperty);
        }

        public static void SetFilename(DependencyObject d, String value)
        {
            d.SetValue(FilenameProperty, value);
        }

        /// <summary>
        /// Returns the first non-null Keyword on d or its logical parents; stops with null at a
        /// parent that is not a FrameworkElement, and an explicitly set empty string counts as
        /// found.
        /// </summary>
        public static String GetKeyword(DependencyObject d)
        {
            String keyword = String.Empty;

            while (d != null)
            {
                keyword = (String)d.GetValue(KeywordProperty);

                if (keyword != null) return keyword;

                if (d is FrameworkElement)
                    d = ((FrameworkElement)d).Parent;
                else
                    break;
            }

            return null;
        }

        public static void SetKeyword(DependencyObject d, String value)
        {
            d.SetValue(KeywordProperty, value);
        }

        public static void ShowHelp(DependencyObject sender, String keyword)
        {
            System.Windows.Forms.Help.ShowHelp(null, FindFilename(sender),
            System.Windows.Forms.HelpNavigator.KeywordIndex, keyword);
        }

        /// <summary>
        /// False when no filename is found, since File.Exists returns false for null.
        /// </summary>
        public static bool HelpExists(DependencyObject sender)
        {
            return File.Exists(FindFilename(sender));
        }

        private static void CanExecute(object sender,
        CanExecuteRoutedEventArgs args)
        {
            // CanExecute stays false unless an element on the visual path up from sender carries a
            // non-empty Filename.
            FrameworkElement element = sender as FrameworkElement;

            if (element != null)
            {
                string filename = FindFilename(element);

                // determine whether we have a file or not
                if (!String.IsNullOrEmpty(filename))
                    args.CanExecute = true;
            }
        }

        private static void Executed(object sender, ExecutedRoutedEventArgs args)
        {
            // OriginalSource is the element where F1 was pressed, so keyword and file are looked
            // up from there.
            DependencyObject d = args.OriginalSource as DependencyObject;

            string keyword = GetKeyword(d);

            // A null or empty keyword opens the file without a topic.
            if (!String.IsNullOrEmpty(keyword))
            {
                System.Windows.Forms.Help.ShowHelp(null, FindFilename(d),
                System.Windows.Forms.HelpNavigator.TopicId, keyword);
            }
            else
            {
                System.Windows.Forms.Help.ShowHelp(null, FindFilename(d));
            }
        }

        /// <summary>
        /// Recursive visual-tree walk returning the first non-empty Filename, or null past the
        /// root.
        /// </summary>
        private static string FindFilename(DependencyObject sender)
        {
            if (sender != null)
            {
                string filename = GetFilename(sender);
                if (!String.IsNullOrEmpty(filename))
                    return filename;
                else
                    return FindFilename(VisualTreeHelper.GetParent(sender));
            }
            else
                return null;
        }

    }
}
