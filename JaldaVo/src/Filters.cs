/*
 * Supplies an observable list that starts with three filter entries. Each entry pairs a display
 * name with a newly created empty Image icon and an internal name held privately.
 */
using System.Collections.ObjectModel;
using System.Windows.Controls;

namespace JaldaVo
{
    class Filters : ObservableCollection<FilterElement>
    {
        /// <summary>
        /// The entries are added during construction, so every new Filters instance starts with the
        /// same three items, and a binding sees them as its initial content.
        /// </summary>
        public Filters() :base()
        {
            this.Add(new FilterElement("RotCrop", "Sample","Test"));
            this.Add(new FilterElement("Erika", "Sample", "Test"));
            this.Add(new FilterElement("Lena", "Sample", "test"));
        }


    }

    class FilterElement
    {
        private Image _Icon;
        private string _Name;
        private string _InternalFilterName;

        public FilterElement(string name, string imageurl, string internalname)
        {
            Name = name;
            Icon = new Image();
            _InternalFilterName = internalname;

        }

        /// <summary>
        /// Neither property raises change notifications, so changes made after binding do not
        /// update bound views.
        /// </summary>
        public Image Icon { get => _Icon; set => _Icon = value; }
        public string Name { get => _Name; set => _Name = value; }
    }


}
