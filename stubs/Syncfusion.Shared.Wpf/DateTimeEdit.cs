// Stand-in for Syncfusion.Windows.Shared.DateTimeEdit of Syncfusion WPF: a text box that holds a
// DateTime, shown and parsed in the current culture.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace Syncfusion.Windows.Shared
{
    public class DateTimeEdit : TextBox
    {
        public static readonly DependencyProperty DateTimeProperty = DependencyProperty.Register("DateTime", typeof(DateTime?), typeof(DateTimeEdit),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnDateTimeChanged));

        private readonly TextSync sync;

        public DateTimeEdit()
        {
            sync = new TextSync(this, () => DateTime.HasValue ? DateTime.Value.ToString("d", CultureInfo.CurrentCulture) : string.Empty, Parse);
        }

        public DateTime? DateTime { get { return (DateTime?)GetValue(DateTimeProperty); } set { SetValue(DateTimeProperty, value); } }

        public event PropertyChangedCallback DateTimeChanged;

        private void Parse(string text)
        {
            System.DateTime t;
            if (System.DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.None, out t))
                // The shown text is the date only, so the time of day of the held value stays.
                DateTime = DateTime.HasValue ? t.Date + DateTime.Value.TimeOfDay : t;
        }

        private static void OnDateTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DateTimeEdit de = (DateTimeEdit)d;
            de.sync.Show();
            if (de.DateTimeChanged != null) de.DateTimeChanged(d, e);
        }
    }
}
