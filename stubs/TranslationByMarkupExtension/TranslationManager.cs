// Stands in for TranslationByMarkupExtension.TranslationManager and its provider interface:
// the members JaldaVo calls, looking texts up through the installed provider.
using System.Globalization;
using System.Threading;

namespace TranslationByMarkupExtension
{
    public interface ITranslationProvider
    {
        /// <summary>
        /// The text for key in the current language, or null when there is none.
        /// </summary>
        object Translate(string key);
    }

    public class TranslationManager
    {
        private static TranslationManager _translationManager;

        public static TranslationManager Instance
        {
            get
            {
                if (_translationManager == null)
                    _translationManager = new TranslationManager();
                return _translationManager;
            }
        }

        public ITranslationProvider TranslationProvider { get; set; }

        public CultureInfo CurrentLanguage
        {
            get { return Thread.CurrentThread.CurrentUICulture; }
            set
            {
                Thread.CurrentThread.CurrentUICulture = value;
            }
        }

        /// <summary>
        /// The text for key, or "!key!" when no provider knows it.
        /// </summary>
        public object Translate(string key)
        {
            object translatedValue = TranslationProvider?.Translate(key);
            if (translatedValue != null)
                return translatedValue;
            return string.Format("!{0}!", key);
        }

        /// <summary>
        /// The text for key, or key itself when no provider knows it.
        /// </summary>
        public object TryToTranslate(string key)
        {
            return TranslationProvider?.Translate(key) ?? key;
        }
    }
}
