using System.Collections.Generic;
using System.Windows;

namespace JaldaVo
{
    /// <summary>
    /// The elements the watermark list builds, kept by their Name so they can be found and
    /// removed again. An unknown name gives null.
    /// </summary>
    public class LabelsCache
    {
        private readonly Dictionary<string, FrameworkElement> _elements = new Dictionary<string, FrameworkElement>();

        public int Count => _elements.Count;

        public FrameworkElement this[string name] => _elements.TryGetValue(name, out FrameworkElement element) ? element : null;

        public void Add(FrameworkElement element)
        {
            _elements[element.Name] = element;
        }

        public void Remove(string name)
        {
            _elements.Remove(name);
        }

        public void Clear()
        {
            _elements.Clear();
        }
    }
}
