/*
 * Gives WPF tree items an indentation margin proportional to their depth in the visual tree.
 * ObjectTree keeps a DataSet with one table per level, linked through ID and MasterID relations,
 * and exposes it as the tree view's DataContext. AddTable must create a table, and its parent
 * table, before AddItem adds rows to it. SetSource then binds the DataSet.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Data;
using System.Windows.Data;
using System.Windows.Controls.Primitives;
using System.Globalization;


namespace JaldaVo
{
    using System;
    using System.Windows.Data;

    [ValueConversion(typeof(TreeViewItem), typeof(Thickness))]
    internal sealed class TreeViewItemAlimentConverter : IValueConverter
    {
        /// <summary>
        /// Indent per level, in device-independent units.
        /// </summary>
        public double Length { get; set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var treeViewItem = value as TreeViewItem;
            if (null == treeViewItem)
                return new Thickness(0);

            // Depth 0 for top-level items. With Length 19, an item two levels deep gets a left
            // margin of 38.
            return new Thickness(this.Length * treeViewItem.GetDepth(), 0, 0, 0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    internal static class TreeViewItemExtension
    {
        /// <summary>
        /// Walks up the visual tree past template elements until it reaches a TreeViewItem or the
        /// TreeView itself. It returns null in the TreeView case, which is what makes top-level
        /// items depth 0.
        /// </summary>
        public static TreeViewItem GetParent(TreeViewItem item)
        {
            var parent = VisualTreeHelper.GetParent(item);
            while (!(parent is TreeViewItem) && !(parent is TreeView))
                parent = VisualTreeHelper.GetParent(parent);
            return parent as TreeViewItem;
        }

        public static int GetDepth(this TreeViewItem item)
        {
            var parent = GetParent(item);
            if (parent != null)
                return GetDepth(parent) + 1;
            return 0;
        }
    }


    /// <summary>
    /// Interaction logic for ObjectTree.xaml
    /// </summary>
    public partial class ObjectTree : UserControl
    {
        DataSet ds = new DataSet();

        public ObjectTree()
        {
            this.Initialized += new EventHandler(ObjectTree_Initialized);

            InitializeComponent();
        }
        public void InitTable(DataTable dt)
        {
            // ID and MasterID are int columns so the relations added in AddTable can link them.
            // The remaining columns have no type given and default to string.
            dt.Columns.Add("ID", typeof(int));
            dt.Columns.Add("MasterID", typeof(int));
            dt.Columns.Add("ParentTable");
            dt.Columns.Add("ElementName");
            dt.Columns.Add("CheckedProperty");
            dt.Columns.Add("ItemText");
            dt.Columns.Add("YPos");
            dt.Columns.Add("ItemType");

        }
        void ObjectTree_Initialized(object sender, EventArgs e)
        {

        }
        public TreeView TreeViewObj()
        {
            return this.treeview;
        }
        void Window_Initialized(object sender, EventArgs e)
        {

        }

        void ItemContainerGenerator_StatusChanged(object sender, EventArgs e)
        {
            if (this.treeview.ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated)
            {
                foreach (var tvitem in this.treeview.Items)
                {
                    // Once containers exist, each top-level item is given a fixed two-string child
                    // list as its items.
                    var blah = new List<string>();
                    blah.Add("text1");
                    blah.Add("text2");
                    ((this.treeview.ItemContainerGenerator.ContainerFromItem(tvitem) as TreeViewItem)).ItemsSource = blah;
                }
            }
        }

        private void TreeView_Checked(object sender, RoutedEventArgs e)
        {
            var cb = e.OriginalSource as CheckBox;
            DependencyObject parent = (cb as CheckBox);
            if (cb != null && (cb as CheckBox).Name.Equals("parent"))
            {
                while (parent != null)
                    parent = VisualTreeHelper.GetParent(parent);
            }

        }
        public void AddItem(string strTableName, string ParentTable, string Name, string Text, bool IsCheched, int YPos)
        {
            DataTable dt = null; 
            try
            {
                dt = ds.Tables[strTableName];
            }
            catch (Exception e)
            {

            }
            var dr = dt.NewRow();
            // ID and MasterID hold the index of the table in the DataSet, not a per-row number. So
            // every row of a table shares one ID and points at every row of its parent table.
            dr["ID"] = ds.Tables.IndexOf(strTableName);
            if (!string.IsNullOrWhiteSpace(ParentTable))
                dr["MasterID"] = ds.Tables.IndexOf(ParentTable);
            dr["ElementName"] = Name;
            dr["CheckedProperty"] = false;
            dr["ItemType"] = "Element";
            dr["ParentTable"] = ParentTable;
            dr["ItemText"] = Text;
            dr["YPos"] = YPos;
            dt.Rows.Add(dr);

        }
        public int AddTable(string Name, string ParentTable)
        {

            DataTable dt = new DataTable(Name);
            InitTable(dt);
            ds.Tables.Add(dt);
            // "Desktop" is treated as the root table and gets no parent relation. For any other
            // table, a missing parent or a failed relation is only logged, and the table stays
            // added.
            if (Name != "Desktop")
            {
                try
                {
                    // The relation is named after the parent table with "Idx" appended. Its last
                    // argument is false, so no foreign-key constraint is created on MasterID.
                    ds.Relations.Add(ParentTable + "Idx", ds.Tables[ParentTable].Columns["ID"], ds.Tables[Name].Columns["MasterID"], false);
                }
                catch (Exception ex)
                {
                    TraceLog.Log(ex.Message, this);
                }
            }
            return ds.Tables.IndexOf(Name);
        }
        public void Sort(string Item)
        {

        }
        public void SetSource()
        {
            treeview.DataContext = ds;
        }
    }
}
