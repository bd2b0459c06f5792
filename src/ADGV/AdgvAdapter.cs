/*
 * Adapts the AdvancedDataGridView grid to a designer plugin through several hook interfaces.
 * Preview formatting turns a DataGridViewCellStyle value into C# object-initializer text, and code
 * generation asks for every property to be serialized. Design-time hooks switch on Excel-style
 * selection and repaint the grid. Data binding is bracketed: BeforeSetDataSource saves and turns
 * off FilterAndSortEnabled and fills null private fields through reflection, and
 * AfterSetDataSource puts the saved value back. Those two calls share _savedFilterAndSortEnabled,
 * so they must come in that order for each grid.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using WinFormsDesigner.Fx48.Plugin;

namespace Zuby.ADGV
{
    [ControlAdapter(typeof(AdvancedDataGridView))]
    public class AdgvAdapter : IPreviewAdapter, IControlAdapter, ICodegenAdapter, ICodegenStrategyAdapter, IDesignTimeBehaviorAdapter, IDataSourceBindingAdapter
    {
        /// <summary>
        /// Written by BeforeSetDataSource and read by AfterSetDataSource. It stays false until the
        /// first save, and a second save before the restore overwrites it.
        /// </summary>
        private bool _savedFilterAndSortEnabled;

        // ---------------------------
        // IControlAdapter
        // ---------------------------
        public Type TargetControlType => typeof(AdvancedDataGridView);

        /// <summary>
        /// Returning null gives the host no preview copy of the grid.
        /// </summary>
        public Control CloneForPreview(Control source)
        {
            // not supported in our scenario
            return null;
        }

        // ---------------------------
        // ICodegenAdapter
        // ---------------------------
        public string GenerateInitCode(Control control)
        {
            // no custom code; let default WinForms serialization handle it
            return null;
        }

        // ---------------------------
        // ICodegenStrategyAdapter
        // ---------------------------
        public bool ShouldForceSerializeAll(Control control)
        {
            // always serialize all properties for this control
            return true;
        }

        // ---------------------------
        // IPreviewAdapter
        // ---------------------------
        public bool TryFormatSpecialValue(Control control, object value, out string outCode)
        {
            outCode = null;

            // Only cell styles are handled here; any other value returns false with outCode left
            // null.
            if (value is DataGridViewCellStyle style)
            {
                outCode = FormatCellStyle(style);
                // A style with nothing set, or with a null value that is neither text nor null,
                // yields null, so false is returned and the caller falls back to its own formatting.
                return outCode != null;
            }

            return false;
        }

        /// <summary>
        /// Emits only the members that differ from their defaults, in a fixed order. For example, a
        /// style with just BackColor = Color.Red and Alignment = MiddleCenter gives "new
        /// System.Windows.Forms.DataGridViewCellStyle { BackColor = System.Drawing.Color.Red,
        /// Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter }".
        /// </summary>
        private static string FormatCellStyle(DataGridViewCellStyle style)
        {
            if (style == null)
                return null;

            StringBuilder sb = new StringBuilder();
            sb.Append("new System.Windows.Forms.DataGridViewCellStyle { ");

            bool first = true;

            // Puts ", " before every member except the first; the captured flag also tells the end
            // of the method whether anything was written.
            void AddField(string name, string code)
            {
                if (!first)
                    sb.Append(", ");
                sb.Append(name).Append(" = ").Append(code);
                first = false;
            }

            // Colors
            if (style.BackColor != Color.Empty)
                AddField("BackColor", FormatColor(style.BackColor));

            if (style.ForeColor != Color.Empty)
                AddField("ForeColor", FormatColor(style.ForeColor));

            if (style.SelectionBackColor != Color.Empty)
                AddField("SelectionBackColor", FormatColor(style.SelectionBackColor));

            if (style.SelectionForeColor != Color.Empty)
                AddField("SelectionForeColor", FormatColor(style.SelectionForeColor));

            // Font
            if (style.Font != null)
            {
                var f = style.Font;
                string styleCode = FormatFontStyle(f.Style);
                string unitCode = FormatGraphicsUnit(f.Unit);

                // The size is written with the invariant culture so that 9.75 becomes "9.75F" on
                // any machine, never "9,75F".
                AddField(
                    "Font",
                    $"new System.Drawing.Font(\"{f.FontFamily.Name}\", {f.Size.ToString(System.Globalization.CultureInfo.InvariantCulture)}F, {styleCode}, {unitCode})"
                );
            }

            // WrapMode / Alignment (only if actually set)
            if (style.WrapMode != DataGridViewTriState.NotSet)
                AddField("WrapMode", "System.Windows.Forms.DataGridViewTriState." + style.WrapMode);

            if (style.Alignment != DataGridViewContentAlignment.NotSet)
                AddField("Alignment", "System.Windows.Forms.DataGridViewContentAlignment." + style.Alignment);

            // Display format, padding and null value, each only where it differs from its default
            if (!string.IsNullOrEmpty(style.Format))
                AddField("Format", FormatString(style.Format));

            if (style.Padding != Padding.Empty)
                AddField("Padding", $"new System.Windows.Forms.Padding({style.Padding.Left}, {style.Padding.Top}, {style.Padding.Right}, {style.Padding.Bottom})");

            // An empty string is the default NullValue of a cell style, so it is left out of the
            // initializer.
            if (!"".Equals(style.NullValue))
            {
                // Only text or null can be written here; any other null value leaves the whole
                // style to the caller rather than dropping it.
                if (style.NullValue == null)
                    AddField("NullValue", "null");
                else if (style.NullValue is string text)
                    AddField("NullValue", FormatString(text));
                else
                    return null;
            }

            // If nothing was added, don't override anything
            if (first)
                return null;

            sb.Append(" }");
            return sb.ToString();
        }

        /// <summary>
        /// System colors are tested first because they also count as named colors, and they must go
        /// through SystemColors. A color built from values, such as FromArgb(128, 255, 0, 0), has
        /// no name and is written as "System.Drawing.Color.FromArgb(128, 255, 0, 0)".
        /// </summary>
        private static string FormatColor(Color c)
        {
            if (c.IsSystemColor)
                return "System.Drawing.SystemColors." + c.Name;
            if (c.IsNamedColor)
                return "System.Drawing.Color." + c.Name;

            return $"System.Drawing.Color.FromArgb({c.A}, {c.R}, {c.G}, {c.B})";
        }

        // A verbatim literal, so quotes are doubled and backslashes and line breaks stay as they are.
        private static string FormatString(string s)
        {
            // For example, say "hi" becomes @"say ""hi""".
            return "@\"" + s.Replace("\"", "\"\"") + "\"";
        }

        /// <summary>
        /// Combined flags are joined with " | " in the order Bold, Italic, Underline, Strikeout.
        /// Bold plus Italic gives "System.Drawing.FontStyle.Bold |
        /// System.Drawing.FontStyle.Italic".
        /// </summary>
        private static string FormatFontStyle(FontStyle fs)
        {
            if (fs == FontStyle.Regular)
                return "System.Drawing.FontStyle.Regular";

            var parts = new System.Collections.Generic.List<string>();
            if ((fs & FontStyle.Bold) != 0) parts.Add("System.Drawing.FontStyle.Bold");
            if ((fs & FontStyle.Italic) != 0) parts.Add("System.Drawing.FontStyle.Italic");
            if ((fs & FontStyle.Underline) != 0) parts.Add("System.Drawing.FontStyle.Underline");
            if ((fs & FontStyle.Strikeout) != 0) parts.Add("System.Drawing.FontStyle.Strikeout");

            // Falls back to Regular when none of the four known flags is set.
            return parts.Count > 0 ? string.Join(" | ", parts) : "System.Drawing.FontStyle.Regular";
        }

        private static string FormatGraphicsUnit(GraphicsUnit unit)
        {
            // GraphicsUnit is an enum: Pixel, Point, etc.
            return "System.Drawing.GraphicsUnit." + unit;
        }

        // ---------------------------
        // IDesignTimeBehaviorAdapter
        // ---------------------------
        public void OnControlCreated(Control control)
        {
            // Controls of other types pass through untouched; the same guard opens every hook
            // below.
            if (!(control is AdvancedDataGridView adgv))
                return;

            try
            {
                adgv.EnableExcelStyleSelection = true;
            }
            catch
            {
                // ignore – property might not exist in some versions
            }
        }

        public void OnPropertyChanged(Control control, string propertyName)
        {
            if (!(control is AdvancedDataGridView adgv))
                return;

            // The match is ordinal and case-sensitive, so other property names cause no repaint.
            if (string.Equals(propertyName, "FilterAndSortEnabled", StringComparison.Ordinal))
            {
                try
                {
                    adgv.Refresh();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Repaints once the layout has loaded. Any exception is swallowed so that loading goes on.
        /// </summary>
        public void OnLayoutLoaded(Control control)
        {
            if (!(control is AdvancedDataGridView adgv))
                return;

            try
            {
                adgv.Refresh();
            }
            catch
            {
            }
        }

        // ---------------------------
        // IDataSourceBindingAdapter
        // ---------------------------
        public void BeforeSetDataSource(Control grid)
        {
            if (!(grid is AdvancedDataGridView adgv))
                return;

            // remember original setting so we can restore later
            try
            {
                // If the getter throws, false is saved instead, and AfterSetDataSource will leave
                // filtering off.
                _savedFilterAndSortEnabled = adgv.FilterAndSortEnabled;
            }
            catch
            {
                _savedFilterAndSortEnabled = false;
            }

            // disable expensive filter/sort logic while binding
            try
            {
                // This has to come after the save above, or the restore would bring back false.
                adgv.FilterAndSortEnabled = false;
            }
            catch
            {
            }

            // make sure internal collections are initialized so
            // event handlers that check them don't hit null references
            var collectionFields = new[]
            {
                "_sortOrderList",
                "_filterOrderList",
                "_filteredColumns",
                "_menuStripToDispose"
            };

            // The fields are looked up by name on the grid's runtime type. A missing field is
            // skipped and an error on one field does not stop the others.
            var type = adgv.GetType();
            foreach (var fieldName in collectionFields)
            {
                try
                {
                    var fi = type.GetField(fieldName, BindingFlags.Instance | BindingFlags.NonPublic);
                    if (fi == null)
                        continue;

                    var value = fi.GetValue(adgv);
                    if (value == null)
                    {
                        // Only a null field is replaced, and only when its type has a public
                        // parameterless constructor; otherwise it stays null.
                        var ctor = fi.FieldType.GetConstructor(Type.EmptyTypes);
                        if (ctor != null)
                            fi.SetValue(adgv, ctor.Invoke(null));
                    }
                }
                catch
                {
                    // ignore
                }
            }

            // strings
            var stringFields = new[] { "_sortString", "_filterString" };
            foreach (var fieldName in stringFields)
            {
                try
                {
                    var fi = type.GetField(fieldName, BindingFlags.Instance | BindingFlags.NonPublic);
                    if (fi == null)
                        continue;

                    // Null sort and filter strings become empty strings, and existing text is left
                    // as it is.
                    if (fi.GetValue(adgv) == null)
                        fi.SetValue(adgv, "");
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Restores the value saved by BeforeSetDataSource; if no save happened, this writes false.
        /// </summary>
        public void AfterSetDataSource(Control grid)
        {
            if (!(grid is AdvancedDataGridView adgv))
                return;

            try
            {
                adgv.FilterAndSortEnabled = _savedFilterAndSortEnabled;
            }
            catch
            {
            }
        }
    }
}
