/*
 * Looks up an element of the hosting page by id and returns one of its attributes as text, or
 * parsed as int or uint. The two numeric readers reuse the text reader, so they raise the same
 * lookup errors, plus any failure from int.Parse or uint.Parse: "-1" parses as int but overflows
 * as uint, and "" fails both.
 */
using System;
using System.Windows.Browser;

namespace Altavio
{
    /// <summary>Reads attributes of the hosting page's elements; a missing element or attribute throws.</summary>
    public static class Html
    {
        public static string GetItemAttributeString(string item, string attrib)
        {
            HtmlElement element = HtmlPage.Document.GetElementById(item);
            if (element == null)
                throw new ArgumentException(String.Format("The page has no element '{0}'.", item));
            string value = element.GetAttribute(attrib);
            if (value == null)
                throw new ArgumentException(String.Format("The page element '{0}' has no attribute '{1}'.", item, attrib));
            return value;
        }

        public static int GetItemAttributeInt(string item, string attrib)
        {
            return int.Parse(GetItemAttributeString(item, attrib));
        }

        public static uint GetItemAttributeUint(string item, string attrib)
        {
            return uint.Parse(GetItemAttributeString(item, attrib));
        }
    }
}
