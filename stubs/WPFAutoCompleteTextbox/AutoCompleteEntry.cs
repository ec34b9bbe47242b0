// Stands in for WPFAutoCompleteTextbox's AutoCompleteEntry: one suggestion shown in the list.
namespace WPFAutoCompleteTextbox
{
    public class AutoCompleteEntry
    {
        public AutoCompleteEntry(string name)
        {
            DisplayName = name;
        }

        public string DisplayName { get; private set; }

        public override string ToString()
        {
            return DisplayName;
        }
    }
}
