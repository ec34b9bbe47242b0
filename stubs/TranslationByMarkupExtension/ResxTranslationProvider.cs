// Stands in for TranslationByMarkupExtension.ResxTranslationProvider: reads the texts from the
// ResourceManager of a .resx base name in the given assembly, for the current language.
using System.Reflection;
using System.Resources;

namespace TranslationByMarkupExtension
{
    public class ResxTranslationProvider : ITranslationProvider
    {
        private readonly ResourceManager _resourceManager;

        public ResxTranslationProvider(string baseName, Assembly assembly)
        {
            _resourceManager = new ResourceManager(baseName, assembly);
        }

        public object Translate(string key)
        {
            if (string.IsNullOrEmpty(key))
                return null;
            return _resourceManager.GetString(key, TranslationManager.Instance.CurrentLanguage);
        }
    }
}
