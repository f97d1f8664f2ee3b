/*
 * Reformats an Entry's text into a dotted, dashed digit mask as the user types: each change is
 * stripped to at most 11 digits and written back, and the flag stops the write-back from being
 * reformatted again.
 */
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace BelveTix.Views
{
    public class CpfMaskBehavior : Behavior<Entry>
    {
        /// <summary>
        /// Set only while the handler writes entry.Text, so the nested TextChanged that the write
        /// raises returns early.
        /// </summary>
        private bool _isUpdating;

        protected override void OnAttachedTo(Entry entry)
        {
            entry.TextChanged += OnEntryTextChanged;
            base.OnAttachedTo(entry);
        }

        protected override void OnDetachingFrom(Entry entry)
        {
            entry.TextChanged -= OnEntryTextChanged;
            base.OnDetachingFrom(entry);
        }

        private void OnEntryTextChanged(object sender, TextChangedEventArgs e)
        {
            if (_isUpdating)
                return;

            var entry = (Entry)sender;
            // A null new value counts as empty; for example "12a345.6789" becomes "123456789",
            // then "123.456.789".
            var text = Regex.Replace(e.NewTextValue ?? "", "[^0-9]", "");

            // Limita a 11 dígitos
            if (text.Length > 11)
                text = text.Substring(0, 11);

            _isUpdating = true;

            // Formata progressivamente: 123.456.789-10
            if (text.Length <= 3)
                entry.Text = text;
            else if (text.Length <= 6)
                entry.Text = text.Substring(0, 3) + "." + text.Substring(3);
            else if (text.Length <= 9)
                entry.Text = text.Substring(0, 3) + "." + text.Substring(3, 3) + "." + text.Substring(6);
            else
                entry.Text = text.Substring(0, 3) + "." + text.Substring(3, 3) + "." + text.Substring(6, 3) + "-" + text.Substring(9);

            _isUpdating = false;
        }
    }
}
