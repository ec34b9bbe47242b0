/*
 * Holds SelectedImage items keyed by their integer id, so images can be looked up by id.
 */
using System;
using System.Collections.ObjectModel;

namespace JaldaVo
{
    [Serializable]
    public class SelectedImages : KeyedCollection<int, SelectedImage>
    {
        public SelectedImages()
        {
        }

        protected override int GetKeyForItem(SelectedImage item)
        {
            // Adding a second item with an id already present throws ArgumentException.
            return item.id;
        }
    }
}
