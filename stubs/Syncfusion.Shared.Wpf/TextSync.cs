// Part of the stand-in for Syncfusion WPF (Syncfusion.Shared.Wpf): keeps an editor's text and its value
// in step. A value set in code is shown at once; typed text becomes the value when it parses; on focus
// loss the text shows the value again.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.syncfusion.com/wpf", "Syncfusion.Windows.Shared")]

namespace Syncfusion.Windows.Shared
{
    internal sealed class TextSync
    {
        private readonly TextBox box;
        private readonly Func<string> format;
        private readonly Action<string> parse;
        private bool showing, parsing;

        public TextSync(TextBox box, Func<string> format, Action<string> parse)
        {
            this.box = box;
            this.format = format;
            this.parse = parse;
            box.TextChanged += (s, e) => { if (!showing) { parsing = true; parse(box.Text.Trim()); parsing = false; } };
            box.LostFocus += (s, e) => Show();
        }

        public void Show()
        {
            if (parsing) return;
            showing = true;
            box.Text = format();
            showing = false;
        }
    }
}
