/*
 * Builds columns for a WPF DataGrid and hosts one named DataGrid loaded from this control's XAML.
 * Text columns read BindingPath and pass the result through a GARTEFENFileItemIndexConverter,
 * whose parameter is UserDataField, so the bound value must be a GARTEFENFileItem whose indexer
 * gives the cell text. The other columns build their cells from XAML strings that XamlReader.Load
 * parses at run time. Header and cell styles are based on named entries in
 * Application.Current.Resources, so the application and its resources must be set up before any
 * factory runs.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using System.Text;
using TeldaLin.GARTEFENClasses;

namespace TeldaLin.GARTEFENControls
{
    public partial class GARTEFENDataGrid : UserControl
    {
        /// <summary>
        /// Loading the XAML here fills the GartefenDataGrid field. Before this runs, the field is
        /// null.
        /// </summary>
        public GARTEFENDataGrid()
        {
            InitializeComponent();
        }

        #region Loaded from GARTEFENDataGrid.xaml

        /// <summary>
        /// Assigned by InitializeComponent through FindName. It stays null if the XAML has no
        /// element with that name.
        /// </summary>
        internal System.Windows.Controls.DataGrid GartefenDataGrid;
        /// <summary>
        /// Set before loading, so a second call to InitializeComponent returns at once and doesn't
        /// parse the same XAML into this instance again.
        /// </summary>
        private bool _contentLoaded;

        /// <summary>
        /// Loads the component by a relative pack URI inside the TeldaLin assembly. Only after that
        /// load does FindName find the named grid.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/TeldaLin;component/GARTEFENControls/GARTEFENDataGrid.xaml", System.UriKind.Relative));
            this.GartefenDataGrid = ((System.Windows.Controls.DataGrid)(this.FindName("GartefenDataGrid")));
        }
        #endregion

        /// <summary>
        /// Returns a read-only, styled text column. Display and sorting reach the data by different
        /// routes: cells show the converter's indexer lookup by UserDataField, while sorting uses
        /// UserDataField as a property path on the row item.
        /// </summary>
        public static DataGridTextColumn CreateTextColumn(string ColumnTitle,
                                                   string UserDataField,
                                                   string BindingPath,
                                                   bool isSort,
                                                   double minWidth,
                                                   HorizontalAlignment headerAlignment,
                                                   HorizontalAlignment columnAlignment,
                                                   string szHeaderFontFamily,
                                                   bool isShowSortIcon)
        {
            // A fresh converter per column, with no inner ValueConverter set, so each cell shows
            // the indexer's value unchanged.
            GARTEFENFileItemIndexConverter converter = new GARTEFENFileItemIndexConverter();

            Style columnHeaderStyle = new Style(typeof(System.Windows.Controls.Primitives.DataGridColumnHeader));
            // The flag only picks which base header style is used. The setters added after it
            // apply the same way in both cases.
            if (isShowSortIcon)
            {
                // If the key is missing, the cast gives null and the style simply has no base.
                columnHeaderStyle.BasedOn = Application.Current.Resources["GARTEFENAdapterColumnHeaderStyle"] as Style;
            }
            else
            {
                columnHeaderStyle.BasedOn = Application.Current.Resources["GARTEFENFileListColumnHeaderStyle"] as Style;
            }
            // Local setters override the same properties from the base style, so alignment, font
            // and size always come from the arguments here.
            columnHeaderStyle.Setters.Add(new Setter(Control.HorizontalContentAlignmentProperty, headerAlignment));
            columnHeaderStyle.Setters.Add(new Setter(Control.FontFamilyProperty, szHeaderFontFamily));
            columnHeaderStyle.Setters.Add(new Setter(Control.FontSizeProperty, "10.5"));
            columnHeaderStyle.Setters.Add(new Setter(FrameworkElement.HeightProperty, "18"));
            columnHeaderStyle.Setters.Add(new Setter(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center));
            columnHeaderStyle.Setters.Add(new Setter(Control.VerticalContentAlignmentProperty, VerticalAlignment.Center));

            // Cell alignment is set per column from columnAlignment, on top of the shared cell
            // style.
            Style cellStyle = new Style(typeof(DataGridCell));
            cellStyle.BasedOn = Application.Current.Resources["GARTEFENDataGridCellStyle"] as Style;
            cellStyle.Setters.Add(new Setter(Control.HorizontalContentAlignmentProperty, columnAlignment));

            DataGridTextColumn gridColumn = new DataGridTextColumn();
            gridColumn.CanUserSort = isSort;
            gridColumn.Header = ColumnTitle;
            gridColumn.SortMemberPath = UserDataField;
            // With the column read-only, cells don't enter edit mode. The binding then only flows
            // from the item to the cell.
            gridColumn.IsReadOnly = true;
            gridColumn.MinWidth = minWidth;
            gridColumn.HeaderStyle = columnHeaderStyle;
            gridColumn.CellStyle = cellStyle;
            // For example, with UserDataField "Size", the converter receives the BindingPath
            // result and returns fileItem["Size"] as the cell value.
            gridColumn.Binding = new Binding(BindingPath) { Converter = converter, ConverterParameter = UserDataField };

            return gridColumn;
        }
        /// <summary>
        /// Like CreateTextColumn, but it sets no Header and no cell style. The title is shown
        /// instead as the label of a CheckBox inside the header's content template.
        /// </summary>
        public static DataGridTextColumn CreateFirstColumn(string ColumnTitle,
                                                   string UserDataField,
                                                   string BindingPath,
                                                   bool isSort,
                                                   double minWidth)
        {
            GARTEFENFileItemIndexConverter converter = new GARTEFENFileItemIndexConverter();
            DataGridTextColumn column = new DataGridTextColumn();
            // ColumnTitle is put into the markup as the CheckBox Content attribute. The template
            // is parsed once per call.
            DataTemplate headerTemplate = (DataTemplate)XamlReader.Load("<DataTemplate xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\"><CheckBox Content=\"" + ColumnTitle + "\" HorizontalAlignment=\"Center\" VerticalAlignment=\"Center\"/></DataTemplate>");

            Style columnHeaderStyle = new Style(typeof(System.Windows.Controls.Primitives.DataGridColumnHeader));
            // This column uses the icon header base style and adds no font or size setters of its
            // own.
            columnHeaderStyle.BasedOn = Application.Current.Resources["GARTEFENIconColumnHeaderStyle"] as Style;
            columnHeaderStyle.Setters.Add(new Setter(ContentControl.ContentTemplateProperty, headerTemplate));
            
            column.HeaderStyle = columnHeaderStyle;
            column.CanUserSort = isSort;
            column.SortMemberPath = UserDataField;
            column.IsReadOnly = true;
            column.MinWidth = minWidth;
            column.Binding = new Binding(BindingPath) { Converter = converter, ConverterParameter = UserDataField };

            return column;
        }
        /// <summary>
        /// The column has no SortMemberPath, so sorting is turned off. Its cells show a progress
        /// bar bound to the row item's Percentage property.
        /// </summary>
        public static DataGridTemplateColumn CreateProgressBarColumn(string ColumnTitle, double minWidth, string szHeaderFontFamily)
        {
            Style columnHeaderStyle = new Style(typeof(System.Windows.Controls.Primitives.DataGridColumnHeader));
            columnHeaderStyle.BasedOn = Application.Current.Resources["GARTEFENFileListColumnHeaderStyle"] as Style;
            columnHeaderStyle.Setters.Add(new Setter(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Center));
            columnHeaderStyle.Setters.Add(new Setter(Control.FontFamilyProperty, szHeaderFontFamily));
            columnHeaderStyle.Setters.Add(new Setter(Control.FontSizeProperty, "10.5"));
            columnHeaderStyle.Setters.Add(new Setter(FrameworkElement.HeightProperty, "18"));
            columnHeaderStyle.Setters.Add(new Setter(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center));
            columnHeaderStyle.Setters.Add(new Setter(Control.VerticalContentAlignmentProperty, VerticalAlignment.Center));

            // The cell value isn't reached through the file item converter. The template binds
            // straight against the row's data context.
            DataGridTemplateColumn gridColumn = new DataGridTemplateColumn();
            gridColumn.Header = ColumnTitle;
            gridColumn.HeaderStyle = columnHeaderStyle;
            gridColumn.CanUserSort = false;
            gridColumn.IsReadOnly = true;
            gridColumn.MinWidth = minWidth;

            StringBuilder template = new StringBuilder();
            template.Append("<DataTemplate xmlns=\"http://schemas.microsoft.com/client/2007\" xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\">");
            template.Append("<Grid HorizontalAlignment=\"Stretch\">");
            template.Append("<Grid.ColumnDefinitions>");
            template.Append("<ColumnDefinition Width=\"*\"/>");
            template.Append("</Grid.ColumnDefinitions>");
            // Doubled braces survive string.Format as a literal binding, so this yields
            // Value="{Binding Percentage}" with the item's percentage on a 0..100 scale.
            template.Append(string.Format("<ProgressBar x:Name=\"ProgressBar\" BorderThickness=\"1\" Value=\"{{Binding {0}}}\" Maximum=\"100\" Grid.Column=\"0\"/>", "Percentage"));
            template.Append("</Grid>");
            template.Append("</DataTemplate>");

            // Parsed once; the same template then creates the cell content for every row.
            gridColumn.CellTemplate = (DataTemplate)XamlReader.Load(template.ToString());
            return gridColumn;
        }
        /// <summary>
        /// Like CreateProgressBarColumn, but the bar binds Progress and a label bound to Text sits
        /// over the bar. The template requires GARTEFENProgressBarStyle.
        /// </summary>
        public static DataGridTemplateColumn CreateProgressBarWithTextColumn(string ColumnTitle, double minWidth, string szHeaderFontFamily)
        {
            Style columnHeaderStyle = new Style(typeof(System.Windows.Controls.Primitives.DataGridColumnHeader));
            columnHeaderStyle.BasedOn = Application.Current.Resources["GARTEFENFileListColumnHeaderStyle"] as Style;
            columnHeaderStyle.Setters.Add(new Setter(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Center));
            columnHeaderStyle.Setters.Add(new Setter(Control.FontFamilyProperty, szHeaderFontFamily));
            columnHeaderStyle.Setters.Add(new Setter(Control.FontSizeProperty, "10.5"));
            columnHeaderStyle.Setters.Add(new Setter(FrameworkElement.HeightProperty, "18"));
            columnHeaderStyle.Setters.Add(new Setter(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center));
            columnHeaderStyle.Setters.Add(new Setter(Control.VerticalContentAlignmentProperty, VerticalAlignment.Center));

            DataGridTemplateColumn gridColumn = new DataGridTemplateColumn();
            gridColumn.Header = ColumnTitle;
            gridColumn.HeaderStyle = columnHeaderStyle;
            gridColumn.CanUserSort = false;
            gridColumn.IsReadOnly = true;
            gridColumn.MinWidth = minWidth;

            StringBuilder template = new StringBuilder();
            template.Append("<DataTemplate xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\">");
            // Neither child sets a column definition, so the bar and the text share the Grid's
            // single cell and the text is drawn on top of the bar.
            template.Append("<Grid x:Name=\"ProgressGrid\" HorizontalAlignment=\"Stretch\">");
            // StaticResource is resolved when the template is loaded or applied, so
            // GARTEFENProgressBarStyle must exist in the application resources.
            template.Append("<ProgressBar x:Name=\"ProgressBar\" Style=\"{StaticResource GARTEFENProgressBarStyle}\" BorderThickness=\"1\" ");
            // Gives Value="{Binding Progress}". With Maximum 100, a Progress of 30 fills about 30
            // percent of the bar.
            template.Append(string.Format("Value=\"{{Binding {0}}}\" Maximum=\"100\" Grid.Column=\"0\"/>", "Progress"));
            // The fixed 40-unit width keeps the centred label the same size whatever number it
            // shows.
            template.Append("<TextBlock Width=\"40\" Height=\"18\" FontSize=\"10.5\" Grid.Column=\"0\" HorizontalAlignment=\"Center\" VerticalAlignment=\"Center\"");
            template.Append(" Margin=\"1,0,0,0\" ");
            // Gives Text="{Binding Text, StringFormat={}{0}%}". The leading {} stops the format
            // from being read as a markup extension, so a Text of 42 is shown as "42%".
            template.Append(string.Format("Text=\"{{Binding {0}, StringFormat={1}}}\"/>", "Text", "{}{0}%"));
            template.Append("</Grid>");
            template.Append("</DataTemplate>");

            gridColumn.CellTemplate = (DataTemplate)XamlReader.Load(template.ToString());

            return gridColumn;
        }
        /// <summary>
        /// This column has no header or header style. Each cell holds a CheckBox inside a
        /// GARTEFENCheckBoxStackPanel, and the gartefen prefix maps that panel's namespace in the
        /// TeldaLin assembly.
        /// </summary>
        public static DataGridTemplateColumn CreateCheckBoxColumn(double minWidth)
        {
            DataGridTemplateColumn gridColumn = new DataGridTemplateColumn();
            gridColumn.CanUserSort = false;
            gridColumn.MinWidth = minWidth;
            // The CheckBox has no binding in the template, so its checked state isn't tied to any
            // row property by this markup.
            gridColumn.CellTemplate = (DataTemplate)XamlReader.Load("<DataTemplate xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" xmlns:gartefen=\"clr-namespace:TeldaLin.GARTEFENClasses;assembly=TeldaLin\"><gartefen:GARTEFENCheckBoxStackPanel HorizontalAlignment=\"Center\"><CheckBox HorizontalAlignment=\"Center\" VerticalAlignment=\"Center\"/></gartefen:GARTEFENCheckBoxStackPanel></DataTemplate>");
            return gridColumn;
        }
        /// <summary>
        /// Header height is 23 here against 18 in the text columns, and its font size comes from
        /// the shared constant rather than a literal.
        /// </summary>
        public static DataGridTemplateColumn CreateButtonColumn(double minWidth)
        {
            Style columnHeaderStyle = new Style(typeof(System.Windows.Controls.Primitives.DataGridColumnHeader));
            columnHeaderStyle.BasedOn = Application.Current.Resources["GARTEFENButtonColumnHeader"] as Style;
            columnHeaderStyle.Setters.Add(new Setter(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Center));
            columnHeaderStyle.Setters.Add(new Setter(Control.FontSizeProperty, GARTEFENConstants.TELDALIN_DATAGRID_FONTSIZE));
            columnHeaderStyle.Setters.Add(new Setter(FrameworkElement.HeightProperty, "23"));
            columnHeaderStyle.Setters.Add(new Setter(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center));
            columnHeaderStyle.Setters.Add(new Setter(Control.VerticalContentAlignmentProperty, VerticalAlignment.Center));

            DataGridTemplateColumn gridColumn = new DataGridTemplateColumn();
            gridColumn.CanUserSort = false;
            gridColumn.MinWidth = minWidth;
            gridColumn.HeaderStyle = columnHeaderStyle;
            // The button has no content. Its click goes out through the panel's
            // ClickButtonCallBack, and its look comes entirely from GARTEFENButtonStyle.
            gridColumn.CellTemplate = (DataTemplate)XamlReader.Load("<DataTemplate xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" xmlns:gartefen=\"clr-namespace:TeldaLin.GARTEFENClasses;assembly=TeldaLin\"><gartefen:GARTEFENButtonStackPanel HorizontalAlignment=\"Center\"><Button HorizontalAlignment=\"Center\" VerticalAlignment=\"Center\" Style=\"{StaticResource GARTEFENButtonStyle}\" Grid.Column=\"0\"/></gartefen:GARTEFENButtonStackPanel></DataTemplate>");
            return gridColumn;
        }
        /// <summary>
        /// The header reads, for example, "Template Column: 3" for i = 3. Rows show a progress bar
        /// and, while being edited, a slider, and both bind the same property.
        /// </summary>
        public static DataGridTemplateColumn CreateTemplateColumn(int i, string propertyName)
        {
            DataGridTemplateColumn column = new DataGridTemplateColumn();
            column.Header = string.Format("Template Column: {0}", i);
            // The editing and display templates are separate strings, and each is parsed on its
            // own.
            column.CellEditingTemplate = (DataTemplate)XamlReader.Load(CreateColumnEditTemplate(i, propertyName));
            column.CellTemplate = (DataTemplate)XamlReader.Load(CreateColumnTemplate(i, propertyName));
            return column;
        }
        /// <summary>
        /// Returns markup, not a template, so the caller must pass it to XamlReader.Load. The index
        /// becomes Grid.Column, but the Grid defines only one column, so any index of 1 or more is
        /// placed in that column.
        /// </summary>
        public static string CreateColumnTemplate(int index, string propertyName)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("<DataTemplate xmlns=\"http://schemas.microsoft.com/client/2007\" xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\">");
            builder.Append("<Grid>");
            builder.Append("<Grid.ColumnDefinitions>");
            builder.Append("<ColumnDefinition/>");
            builder.Append("</Grid.ColumnDefinitions>");
            // The format's doubled braces keep the binding literal, giving for example
            // Value="{Binding Score}" when propertyName is Score.
            builder.Append(string.Format("<ProgressBar Maximum=\"100\" Value=\"{{Binding {1}}}\" Grid.Column=\"{0}\"></ProgressBar>", index, propertyName));
            builder.Append("</Grid>");
            builder.Append("</DataTemplate>");
            return builder.ToString();
        }
        /// <summary>
        /// Same layout as CreateColumnTemplate, with a Slider in place of the progress bar, so a
        /// value keeps its 0 to 100 position when the cell switches to editing.
        /// </summary>
        public static string CreateColumnEditTemplate(int index, string propertyName)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("<DataTemplate xmlns=\"http://schemas.microsoft.com/client/2007\" xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\">");
            builder.Append("<Grid>");
            builder.Append("<Grid.ColumnDefinitions>");
            builder.Append("<ColumnDefinition/>");
            builder.Append("</Grid.ColumnDefinitions>");
            // TwoWay lets moving the slider write the new value back to the bound property on the
            // row item.
            builder.Append(string.Format("<Slider Maximum=\"100\" Value=\"{{Binding {1}, Mode=TwoWay}}\" Grid.Column=\"{0}\"></Slider>", index, propertyName));
            builder.Append("</Grid>");
            builder.Append("</DataTemplate>");
            return builder.ToString();
        }
    }
}
