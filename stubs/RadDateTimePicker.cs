// Stand-in for Telerik's RadDateTimePicker (Telerik UI for WPF), which NuGet here does not serve.
// A text box that shows SelectedValue in Culture's short date and time patterns; the Up and Down
// keys step the part of the date or time under the caret, at the preview stage, before the text
// box's own caret commands take them.
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls")]

namespace Telerik.Windows.Controls
{
    public class RadDateTimePicker : TextBox
    {
        private DateTime? selectedValue;

        public RadDateTimePicker()
        {
            Culture = CultureInfo.CurrentCulture;
            // The patterns may change after the value is set, so the text is made again when shown.
            Loaded += (sender, e) => ShowValue();
        }

        public CultureInfo Culture { get; set; }

        public DateTime? SelectedValue
        {
            get { return selectedValue; }
            set
            {
                selectedValue = value;
                ShowValue();
            }
        }

        private string Pattern
        {
            get { return Culture.DateTimeFormat.ShortDatePattern + " " + Culture.DateTimeFormat.ShortTimePattern; }
        }

        private void ShowValue()
        {
            Text = selectedValue.HasValue ? selectedValue.Value.ToString(Pattern, Culture) : string.Empty;
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if ((e.Key == Key.Up || e.Key == Key.Down) && selectedValue.HasValue)
            {
                int step = e.Key == Key.Up ? 1 : -1;
                int caret = CaretIndex;
                // Without its quotes the pattern stands letter for letter over the text it made.
                string pattern = Pattern.Replace("'", string.Empty);
                int index = Math.Min(caret, pattern.Length - 1);
                if (!char.IsLetter(pattern[index]) && index > 0)
                {
                    index--;
                }
                DateTime value = selectedValue.Value;
                switch (pattern[index])
                {
                    case 'd': value = value.AddDays(step); break;
                    case 'M': value = value.AddMonths(step); break;
                    case 'y': value = value.AddYears(step); break;
                    case 'H':
                    case 'h': value = value.AddHours(step); break;
                    case 'm': value = value.AddMinutes(step); break;
                    case 's': value = value.AddSeconds(step); break;
                }
                SelectedValue = value;
                CaretIndex = caret;
                e.Handled = true;
                return;
            }
            base.OnPreviewKeyDown(e);
        }
    }
}
