/*
 * A horizontal panel pairing a check box with a free-text box; the check box decides whether the
 * text counts at all.
 */
using System;
using System.Windows.Controls;

namespace ck.PubJavadill
{
    /// <summary>
    /// 日期时间选择: 勾选框加可编辑的日期时间文本. 未勾选或文本不是日期时 Value 为 null.
    /// </summary>
    public class DateTimePicker : StackPanel
    {
        private CheckBox chkChecked = new CheckBox();
        private TextBox txtValue = new TextBox();

        public DateTimePicker()
        {
            Orientation = Orientation.Horizontal;
            txtValue.MinWidth = 150;
            Children.Add(chkChecked);
            Children.Add(txtValue);
        }

        public bool Checked
        {
            get
            {
                // IsChecked is a nullable bool, so an indeterminate check box reads as unchecked.
                return chkChecked.IsChecked == true;
            }
            set
            {
                chkChecked.IsChecked = value;
            }
        }

        public DateTime? Value
        {
            get
            {
                DateTime dtvalue;
                // Text is parsed with DateTime.TryParse under the current culture; unchecked and
                // unparsable both give null, so callers cannot tell them apart.
                if (!Checked || !DateTime.TryParse(txtValue.Text, out dtvalue))
                {
                    return null;
                }
                return dtvalue;
            }
            set
            {
                // Only the text is written, never the check box, so a value set while unchecked
                // still reads back as null until Checked is set.
                txtValue.Text = value == null ? "" : value.Value.ToString("yyyy-MM-dd HH:mm:ss");
            }
        }
    }
}
