using System;
using System.Windows.Media;
using System.Xml;

namespace JaldaVo
{
    /// <summary>
    /// Font state of the text editor's current selection, as the host reports it in the font XML
    /// (UpdateTextEditorToolbar). The root element carries one attribute per property, with the
    /// same names and values the toolbar sends back: Name, Size, Color ("R/G/B", a trailing "*"
    /// for a mixed selection), Bold, Italic, Underlined (TRUE/FALSE), Alignment
    /// (LEFT/CENTER/RIGHT/BLOCK), Numbering (NONE/BULLETS), Link (TRUE/FALSE/DISABLED) and
    /// Language (DE, EN, ...; "*" for a mixed selection).
    /// </summary>
    public class TextEditorToolbar
    {
        public enum AlignmentType { Left, Center, Right, Block }
        public enum NumberingType { None, Bullets }
        public enum LanguageKey { Unknown, DE, EN, ES, FR, IT, US }

        public string Name = "";
        public int Size = 12;
        public Color Color = Colors.Black;
        public bool ColorIsValid = true;
        public bool Bold;
        public bool Italic;
        public bool Underline;
        public AlignmentType Alignment = AlignmentType.Left;
        public NumberingType Numbering = NumberingType.None;
        public bool Link;
        public bool LinkIsDisabled;
        public LanguageKey Language = LanguageKey.Unknown;
        public bool LanguageIsValid = true;

        /// <summary>
        /// Takes the values the XML carries; a missing attribute leaves its value as it was.
        /// </summary>
        public void SetFont(XmlDocument fontXml)
        {
            XmlElement e = fontXml.DocumentElement;
            if (e.HasAttribute("Name")) Name = e.GetAttribute("Name");
            if (int.TryParse(e.GetAttribute("Size"), out int size)) Size = size;
            if (e.HasAttribute("Color"))
            {
                string c = e.GetAttribute("Color");
                ColorIsValid = !c.EndsWith("*");
                string[] rgb = c.TrimEnd('*').Split('/');
                if (rgb.Length == 3 && byte.TryParse(rgb[0], out byte r) && byte.TryParse(rgb[1], out byte g) && byte.TryParse(rgb[2], out byte b))
                    Color = Color.FromRgb(r, g, b);
                else
                    ColorIsValid = false;
            }
            if (e.HasAttribute("Bold")) Bold = IsTrue(e.GetAttribute("Bold"));
            if (e.HasAttribute("Italic")) Italic = IsTrue(e.GetAttribute("Italic"));
            if (e.HasAttribute("Underlined")) Underline = IsTrue(e.GetAttribute("Underlined"));
            if (e.HasAttribute("Alignment") && Enum.TryParse(e.GetAttribute("Alignment"), true, out AlignmentType a)) Alignment = a;
            if (e.HasAttribute("Numbering") && Enum.TryParse(e.GetAttribute("Numbering"), true, out NumberingType n)) Numbering = n;
            if (e.HasAttribute("Link"))
            {
                string l = e.GetAttribute("Link");
                LinkIsDisabled = string.Equals(l, "DISABLED", StringComparison.OrdinalIgnoreCase);
                Link = IsTrue(l);
            }
            if (e.HasAttribute("Language"))
            {
                string lang = e.GetAttribute("Language");
                LanguageIsValid = lang != "*";
                if (!LanguageIsValid || !Enum.TryParse(lang, true, out Language))
                    Language = LanguageKey.Unknown;
            }
        }

        private static bool IsTrue(string s)
        {
            return string.Equals(s, "TRUE", StringComparison.OrdinalIgnoreCase);
        }
    }
}
